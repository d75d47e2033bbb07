/*
 * Runs the home menu: previewing, buying and selecting characters, opening panels, and storing
 * volume and vibration settings, all saved through PlayerPrefs. The preview buttons set
 * temSelectedPlayer. SelectPlayer either saves that index as "selectedPlayer" or spends "coin" to
 * raise "player", the highest unlocked index. TextUpdate then redraws the labels from those keys.
 * FixedUpdate eases the character model up or down according to raisePlayer.
 */
using UnityEngine;
using UnityEngine.UI;

public class HomeUI : MonoBehaviour {
	public GameObject[] startPanel, inGamePanel;
	public GameObject settingPanel;
	public GameObject[] players, bgs, grounds;
	public Image[] selectBorderImage;
	public Image vibrationImage;
	public Slider volSlider;
	public Text selectTexts, coinText;
	public Transform player;
	public Animator startAnim;
	/// <summary>
	/// Index being previewed, which can differ from the saved "selectedPlayer" until SelectPlayer
	/// stores it.
	/// </summary>
	int temSelectedPlayer;
	bool raisePlayer;
	AudioSource aud;
	public AudioClip clip;
	public AudioListener audList;

	private void OnEnable() {
		aud = gameObject.GetComponent<AudioSource>();
	}
	void Start() {
		int selected = PlayerPrefs.GetInt("selectedPlayer", 0);
		temSelectedPlayer = selected;
		ShowSelectedPlayer(selected);

		// One random index picks both a background and a ground, so grounds must be at least as
		// long as bgs.
		int sceneIndex = Random.Range(0, bgs.Length);
		bgs[sceneIndex].SetActive(true);
		grounds[sceneIndex].SetActive(true);

		float vol = PlayerPrefs.GetFloat("vol", 1);
		AudioListener.volume = vol;
		volSlider.value = vol;

		int level = PlayerPrefs.GetInt("level", 1);
		if (sceneIndex < 3 && level < 5) {
			Upgrades();
		}
		else {
			Upgrades();
		}
	}
	/// <summary>
	/// Each step moves 10% of the remaining distance, for example from -2.4 toward -2.3 the gap
	/// goes 0.1, 0.09, 0.081, so the motion slows rather than stopping at a fixed time.
	/// </summary>
	private void FixedUpdate() {
		if (raisePlayer) {
			Vector3 pos = player.position;
			float newY = Mathf.Lerp(pos.y, -2.3f, 0.1f);
			pos.y = newY;
			player.position = pos;
		}
		else if (player.position.y > -2.4f) {
			Vector3 pos = player.position;
			float newY = Mathf.Lerp(pos.y, -2.4f, 0.1f);
			pos.y = newY;
			player.position = pos;
		}
	}

	public void Player1() {
		Common();
		temSelectedPlayer = 0;
		ShowSelectedPlayer(temSelectedPlayer);
	}
	public void Player2() {
		Common();
		PreviewPlayer(1);
	}
	public void Player3() {
		Common();
		PreviewPlayer(2);
	}
	public void Player4() {
		Common();
		PreviewPlayer(3);
	}
	public void Player5() {
		Common();
		PreviewPlayer(4);
	}
	public void Player6() {
		Common();
		PreviewPlayer(5);
	}
	public void Player7() {
		Common();
		PreviewPlayer(6);
	}
	public void Player8() {
		Common();
		PreviewPlayer(7);
	}
	public void Player9() {
		Common();
		PreviewPlayer(8);
	}
	public void Player10() {
		Common();
		PreviewPlayer(9);
	}
	/// <summary>
	/// Index 10 is shown only when "vip" is above 10, which every Store method except Store1 sets.
	/// </summary>
	public void Player11() {
		Common();
		int vip = PlayerPrefs.GetInt("vip", 0);
		if (vip > 10) {
			for (int i = 0; i < players.Length; i++) {
				players[i].SetActive(false);
			}
			players[10].SetActive(true);
			temSelectedPlayer = 10;
		}
		else {
			selectTexts.text = ("Supporters Only");
		}
	}
	/// <summary>
	/// Allows previewing up to one index past the highest unlocked one. For example, with "player"
	/// at 2, indices 0 to 3 show and 4 is ignored, so the next locked character appears with its
	/// price.
	/// </summary>
	void PreviewPlayer(int index) {
		int unlocked = PlayerPrefs.GetInt("player", 0);
		if (unlocked + 1 >= index) {
			temSelectedPlayer = index;
			ShowSelectedPlayer(temSelectedPlayer);
		}
	}
	/// <summary>
	/// The price is 1000 times "player", with a minimum of 1000: with player 0 it costs 1000, with
	/// player 3 it costs 3000. Buying raises "player" by one but does not select the new character.
	/// </summary>
	public void SelectPlayer() {
		Common();
		int i = PlayerPrefs.GetInt("player", 0);
		int amount = i * 1000;
		if (amount <= 0)
			amount = 1000;

		if (temSelectedPlayer <= i || temSelectedPlayer == 10) {
			PlayerPrefs.SetInt("selectedPlayer", temSelectedPlayer);
		}
		else if (temSelectedPlayer == i + 1 && PlayerPrefs.GetInt("coin", 0) >= amount) {
			int coin = PlayerPrefs.GetInt("coin", 0);
			print(amount);
			print(coin);
			coin -= amount;
			print(coin);
			PlayerPrefs.SetInt("coin", coin);
			PlayerPrefs.SetInt("player", (i + 1));
		}
		TextUpdate();
	}
	/// <summary>
	/// selectBorderImage must be at least as long as players.
	/// </summary>
	void ShowSelectedPlayer(int index) {
		for (int i = 0; i < players.Length; i++) {
			players[i].SetActive(false);
			selectBorderImage[i].enabled = false;
		}
		players[index].SetActive(true);
		selectBorderImage[index].enabled = true;
		TextUpdate();
	}
	/// <summary>
	/// The order of checks matters: the saved choice shows "Selected", owned ones show "Select",
	/// and the next locked one shows the same price SelectPlayer charges. An index further ahead
	/// leaves the text unchanged.
	/// </summary>
	void TextUpdate() {
		int i = PlayerPrefs.GetInt("player", 0);
		coinText.text = PlayerPrefs.GetInt("coin", 0).ToString();
		if (temSelectedPlayer == PlayerPrefs.GetInt("selectedPlayer", 0))
			selectTexts.text = ("Selected");
		else if (temSelectedPlayer <= i)
			selectTexts.text = ("Select");
		else if (temSelectedPlayer == i + 1) {
			if (i <= 0)
				i = 1;
			selectTexts.text = ("Unlock (" + (1000 * i) + "coins)");
		}
	}
	/// <summary>
	/// When the panel closes, the saved character is shown again unless the index 10 model is
	/// active. Border images are not reset here.
	/// </summary>
	public void FinalSelection() {
		int i = PlayerPrefs.GetInt("selectedPlayer", 0);
		if (i != temSelectedPlayer) {
			if (players[10].activeSelf == false) {
				for (int j = 0; j < players.Length; j++) {
					players[j].SetActive(false);
				}
				players[i].SetActive(true);
			}
		}
	}
	public void Setting() {
		settingPanel.SetActive(true);
	}
	public void SettingOff() {
		settingPanel.SetActive(false);
	}

	public void PlayerSelection() {
		Common();
		startAnim.SetBool("character", true);
		raisePlayer = true;
	}
	public void ClosePlayerSelection() {
		Common();
		startAnim.SetBool("character", false);
		raisePlayer = false;
		FinalSelection();
	}
	public void SceneSelection() {
		Common();
		startAnim.SetBool("scene", true);
	}
	public void CloseSceneSelection() {
		Common();
		startAnim.SetBool("scene", false);
	}
	public void Store() {
		Common();
		startAnim.SetBool("shop", true);
	}
	public void CloseStore() {
		Common();
		startAnim.SetBool("shop", false);
	}
	public void Upgrades() {
		Common();
		startAnim.SetBool("upgrade", true);
	}
	public void CloseUpgrades() {
		Common();
		startAnim.SetBool("upgrade", false);
	}
	/// <summary>
	/// Plays the click sound, fetching the AudioSource again if the field is null.
	/// </summary>
	void Common() {
		if (aud == null) {
			aud = gameObject.GetComponent<AudioSource>();
		}
		aud.Play();
	}
	public void RateNow() {
		Application.OpenURL("market://details?id=com.PririVan.DragonSuperBlast");
	}
	public void Vibration() {
		// "vib" switches between 100 (the default) and 0, and red marks 0.
		int i = PlayerPrefs.GetInt("vib", 100);
		if (i > 10) {
			vibrationImage.color = Color.red;
			PlayerPrefs.SetInt("vib", 0);
		}
		else if (i < 10) {
			vibrationImage.color = Color.green;
			PlayerPrefs.SetInt("vib", 100);
		}
	}
	/// <summary>
	/// Called by the slider. Start reads this saved volume back.
	/// </summary>
	public void Sound() {
		AudioListener.volume = volSlider.value;
		PlayerPrefs.SetFloat("vol", volSlider.value);
	}

	/// <summary>
	/// Adds coins and sets "ad". Unlike the other Store methods, it does not set "vip".
	/// </summary>
	public void Store1() {
		int coin = PlayerPrefs.GetInt("coin", 0);
		PlayerPrefs.SetInt("coin", coin + 10000);
		PlayerPrefs.SetInt("ad", 100);
	}
	public void Store2() {
		int coin = PlayerPrefs.GetInt("coin", 0);
		PlayerPrefs.SetInt("coin", coin + 100000);
		PlayerPrefs.SetInt("ad", 100);
		PlayerPrefs.SetInt("vip", 100);
	}
	public void Store3() {
		int coin = PlayerPrefs.GetInt("coin", 0);
		PlayerPrefs.SetInt("coin", coin + 250000);
		PlayerPrefs.SetInt("ad", 100);
		PlayerPrefs.SetInt("vip", 100);
	}
	public void Store4() {
		int coin = PlayerPrefs.GetInt("coin", 0);
		PlayerPrefs.SetInt("coin", coin + 500000);
		PlayerPrefs.SetInt("ad", 100);
		PlayerPrefs.SetInt("vip", 100);
	}
}

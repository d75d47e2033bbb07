/*
 * Runs the upgrade shop and offline earnings, keeping the coin balance, each stat and each price
 * in PlayerPrefs. FirePower, FireSpeed and OfflineEarn choose the upgrade the shared panel shows,
 * and UpgradeButton buys the chosen one. Each purchase deducts the price, raises the stat,
 * randomly raises the price and redraws the panel. Start grants offline coins and then selects
 * Fire Speed; collecting, or finishing a rewarded ad, pays out the pending amount.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;

public class Upgrades : MonoBehaviour
{
    public Text upgradeNameText;
    public Text coinText;
    public Text totalCoin;
    public Text upgradePercent;
    public Text offlineEarnedText;
    public GameObject offlineEarnPanel;
    ulong lastEarning;
    /// <summary>
    /// The pending offline reward in coins, held until it is collected or paid triple by a finished
    /// rewarded ad.
    /// </summary>
    int offlineEarned;

    GameManager GM;
    Player playerScript;

    /// <summary>
    /// Each selector leaves exactly one of these three flags true.
    /// </summary>
    bool activePowerUpgrade = true;
    bool activeSpeedUpgrade;
    bool activeEarnUpgrade;
    AudioSource aud;
    public AudioClip[] clip;
    // Start is called before the first frame update
    void Start()
    {
        aud = gameObject.GetComponent<AudioSource>();
        GM = GameObject.Find("GameManager").GetComponent<GameManager>();
        playerScript = GameObject.Find("Player").GetComponent<Player>();
        OfflineEarning();
        FireSpeed();
    }

    public void UpgradeButton()
	{
        aud.PlayOneShot(clip[1]);
        if (activePowerUpgrade)
		{
            UpgradeFirePower();
            
        }
		else if (activeSpeedUpgrade)
		{
            UpgradeFireSpeed();
           
        }
		else if (activeEarnUpgrade)
		{
            OfflineEarnUpgrade();
           
        }
        totalCoin.text = PlayerPrefs.GetInt("coin", 0).ToString();
    }

    public void FirePower()
	{
        aud.PlayOneShot(clip[1]);
        activePowerUpgrade = true;
        activeSpeedUpgrade = false;
        activeEarnUpgrade = false;
        upgradeNameText.text = "Fire Power";
        float bulletDamage = PlayerPrefs.GetFloat("firepower", 1.0f);
        int powerCoins = PlayerPrefs.GetInt("coinpower", 1);
        coinText.text = powerCoins.ToString();

        if (powerCoins > PlayerPrefs.GetInt("coin", 0))
            coinText.color = Color.red;
        else
            coinText.color = Color.white;

        // Shows ten times the stored power, so the starting 1.0 reads 10% and each +0.2 purchase
        // adds 2%.
        upgradePercent.text = (10 * bulletDamage).ToString("F0") + "%";
	}
    void UpgradeFirePower()
	{
        float bulletDamage = PlayerPrefs.GetFloat("firepower", 1.0f);
        int powerCoins = PlayerPrefs.GetInt("coinpower", 1);
        int coins = PlayerPrefs.GetInt("coin", 0);

        if (coins >= powerCoins)
		{
            PlayerPrefs.SetInt("coin", coins - powerCoins);
            PlayerPrefs.SetFloat("firepower", bulletDamage+0.2f);
            // Random.Range with ints excludes the upper bound. A price of 1 becomes 3 to 8, for
            // example 5. It then gains 30 to 49 percent: 40% of 5 is 2, giving a stored price of
            // 7.
            if (powerCoins < 20)
                powerCoins += Random.Range(2, 8);

            float temp = Random.Range(30, 50);
            temp = (temp * powerCoins / 100) + powerCoins;
            PlayerPrefs.SetInt("coinpower", (int)temp);
            FirePower();
		}
	}

    public void FireSpeed()
	{
        aud.PlayOneShot(clip[1]);
        activePowerUpgrade = false;
        activeSpeedUpgrade = true;
        activeEarnUpgrade = false;
        float fireDelay = PlayerPrefs.GetFloat("firespeed", 0.6f);
        upgradeNameText.text = "Fire Speed";
        int speedCoins = PlayerPrefs.GetInt("coinspeed", 1);
        coinText.text = speedCoins.ToString();
        if (fireDelay <= 0.1f)
            coinText.text = "Full";

        // The shown percentage is a counter that starts at 1 and gains 10 per speed purchase. It
        // is overridden to 100 once the delay drops below 0.14.
        float fs = PlayerPrefs.GetInt("fs", 1);
        if (fireDelay < 0.14f)
            fs = 100;
        if (speedCoins > PlayerPrefs.GetInt("coin", 0))
            coinText.color = Color.red;
        else
            coinText.color = Color.white;

        upgradePercent.text = fs+"%";
	}
    void UpgradeFireSpeed()
	{
        float fireDelay = PlayerPrefs.GetFloat("firespeed", 0.6f);
        int speedCoins = PlayerPrefs.GetInt("coinspeed", 1);
        int coins = PlayerPrefs.GetInt("coin", 0);

        // Refused once the delay is at or below 0.1, so the delay stops decreasing there.
        if (coins >= speedCoins && fireDelay > 0.1f)
        {
            PlayerPrefs.SetInt("coin", coins - speedCoins);
            PlayerPrefs.SetFloat("firespeed", fireDelay - 0.05f);
            // Example: a price of 1 becomes 6 to 20, say 11; adding 50 to 99 percent, such as 70%
            // giving 7.7, stores 18.
            if (speedCoins < 20)
                speedCoins += Random.Range(5, 20);

            float temp = Random.Range(50, 100);
            temp = (temp * speedCoins / 100) + speedCoins;
            PlayerPrefs.SetInt("coinspeed", (int)temp);
            int fs = PlayerPrefs.GetInt("fs", 1);
            PlayerPrefs.SetInt("fs", (fs+10));
            // FirePower leaves the power flag selected, so the FireSpeed call after this block
            // puts the speed selection and display back. That call runs even when the purchase is
            // refused.
            FirePower();
            playerScript.UpdateValues();
            
        }
        FireSpeed();
    }

    public void OfflineEarn()
	{
        aud.PlayOneShot(clip[1]);
        activePowerUpgrade = false;
        activeSpeedUpgrade = false;
        activeEarnUpgrade = true;
        upgradeNameText.text = "Offline Earning";
        // Shown as ten times the rate, so the starting 1.0, which is one coin per offline minute,
        // reads 10%.
        float offlineEarning = PlayerPrefs.GetFloat("offline", 1.0f) * 10;
        int earnCoins = PlayerPrefs.GetInt("coinearn", 1);
        coinText.text = earnCoins.ToString();
        upgradePercent.text = offlineEarning.ToString("F0") + "%";

        if (earnCoins > PlayerPrefs.GetInt("coin", 0))
            coinText.color = Color.red;
        else
            coinText.color = Color.white;

    }
    void OfflineEarnUpgrade()
	{ 
        float offlineEarn = PlayerPrefs.GetFloat("offline",1.0f);
        int earnCoins = PlayerPrefs.GetInt("coinearn", 1);
        int coins = PlayerPrefs.GetInt("coin", 0);

        if (coins >= earnCoins)
        {
            PlayerPrefs.SetInt("coin", coins - earnCoins);
            PlayerPrefs.SetFloat("offline", offlineEarn + 0.2f);
            // Example: a price of 1 becomes 3 to 8, say 5; adding 20 to 49 percent, such as 30%
            // giving 1.5, stores 6.
            if (earnCoins < 20)
                earnCoins += Random.Range(2, 8);

            float temp = Random.Range(20, 50);
            temp = (temp * earnCoins / 100) + earnCoins;
            PlayerPrefs.SetInt("coinearn", (int)temp);
            OfflineEarn();
        }
    }

    void OfflineEarning()
	{
        // Only runs while the start panel is up, so offline coins are granted at the start screen.
        if (!GM.startPanel.activeSelf)
            return;
        // The "earn" key holds DateTime ticks as text. With none saved it parses "0", so the full
        // tick count counts as elapsed until the cap below trims it.
        lastEarning = ulong.Parse(PlayerPrefs.GetString("earn", "0"));
        // Ticks are 100 nanoseconds, so dividing by 10000 gives milliseconds and then by 1000
        // gives seconds: 10 minutes is 6,000,000,000 ticks, giving 600.
        float timeElapsed = ((ulong)(System.DateTime.Now.Ticks - (long)lastEarning)/10000)/1000.0f;
       
        if (timeElapsed > 60)
		{
            aud.PlayOneShot(clip[2]);
            int lvl = PlayerPrefs.GetInt("level", 1);
            // Caps the payout at 3000 seconds per level: two hours away at level 1 counts as 3000
            // s, or 50 minutes, which at rate 1.0 yields 50 coins.
            if (timeElapsed > lvl * 3000)
                timeElapsed = lvl * 3000;
            // The timestamp is refreshed only when a grant happens, so visits under a minute after
            // the last grant change nothing, and those short gaps add up.
            PlayerPrefs.SetString("earn", System.DateTime.Now.Ticks.ToString());
            
            float minutes = timeElapsed / 60;
            float earnRate = PlayerPrefs.GetFloat("offline", 1.0f);

            float temp = earnRate * minutes;
            offlineEarned = (int)temp;
            offlineEarnedText.text = offlineEarned.ToString();
            
            offlineEarnPanel.SetActive(true);
		}
	}

    public void ColletOfflineEarning()
	{
        aud.PlayOneShot(clip[0]);
        int coins = PlayerPrefs.GetInt("coin", 0);
        PlayerPrefs.SetInt("coin", coins + offlineEarned);
        offlineEarned = 0;
        offlineEarnPanel.SetActive(false);
        totalCoin.text = PlayerPrefs.GetInt("coin", 0).ToString();
    }

    /// <summary>
    /// To be called, and displays a rewarded video
    /// </summary>
    public void ShowRewardedAd()
    {
        if (Advertisement.IsReady("rewardedVideo"))
        {
            var options = new ShowOptions { resultCallback = HandleShowResult };
            Advertisement.Show("rewardedVideo", options);
        }
    }

    private void HandleShowResult(ShowResult result)
    {
        switch (result)
        {
            // A fully watched ad pays three times the pending offline amount in place of the plain
            // collect. Skips and failures leave the panel open with the amount still pending.
            case ShowResult.Finished:
                Debug.Log("The ad was successfully shown.");
                aud.PlayOneShot(clip[0]);
                int coins = PlayerPrefs.GetInt("coin", 0);
                PlayerPrefs.SetInt("coin", coins + (offlineEarned*3));
                offlineEarned = 0;
                offlineEarnPanel.SetActive(false);
                totalCoin.text = PlayerPrefs.GetInt("coin", 0).ToString();
                break;
            case ShowResult.Skipped:
                Debug.Log("The ad was skipped before reaching the end.");
                break;
            case ShowResult.Failed:
                Debug.LogError("The ad failed to be shown.");
                break;
        }
    }
}

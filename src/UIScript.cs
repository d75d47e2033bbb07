/*
 * Handles menu buttons: it toggles the settings animation, shows one of the damage, speed or coin
 * panels at a time, flips a passed object's visibility and closes the result view.
 */
using UnityEngine;

public class UIScript : MonoBehaviour
{
    bool SettingsMenu = true;
    public GameObject Damage;
    public GameObject Speed;
    public GameObject Coin;
    public GameObject GameReject;
    public GameObject _Result;
    public GameObject Level;

    void Update()
    {

    }

    public void SettingButton()
    {
        // Sends the current flag and then flips it, so presses alternate Open true and false,
        // starting with true.
        GetComponent<Animator>().SetBool("Open", SettingsMenu);
        SettingsMenu = !SettingsMenu;
    }

    public void Playerview(GameObject GUIplayer)
    {
        GUIplayer.SetActive(!GUIplayer.activeSelf);

    }

    public void DamageButton()
    {
        Damage.SetActive(true);
        Speed.SetActive(false);
        Coin.SetActive(false);
    }
    public void SpeedButton()
    {
        Damage.SetActive(false);
        Speed.SetActive(true);
        Coin.SetActive(false);
    }
    public void CoinButton()
    {
        Damage.SetActive(false);
        Speed.SetActive(false);
        Coin.SetActive(true);
    }

    public void Result()
    {

        GetComponent<Animator>().SetBool("Result", false);
        GameReject.SetActive(true);
    }
}

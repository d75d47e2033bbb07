/*
 * Spins a prize wheel that runs on lottery tickets held by GameManager. Enabling it starts a spin
 * when at least one ticket remains. StopWheel lets the wheel coast down, and once it has fully
 * stopped, the trigger on the segment under the pointer pays out once. Most prizes go through
 * Common, whose RunSlot coroutine spends a ticket and, after two seconds, either spins again or
 * hands control back through GM.EnemyHit. The Life prize calls GM.Refresh instead, so it neither
 * spends a ticket nor restarts the wheel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FortuneWheel : MonoBehaviour {

    public float speed = 1;
    private float currentSpeed = 0.2f;
    public Transform target;
    public Button stopButton;
    public Text wonText;
    float temTime;
    bool rotate;
    bool paid = true;
    GameManager GM;
    AudioSource aud;
    public AudioClip[] clip;

    private void Awake()
    {
        aud = gameObject.GetComponent<AudioSource>();
        GM = GameObject.Find("GameManager").GetComponent<GameManager>();
    }
    private void OnEnable()
    {
        wonText.text = "ROLLING";
        stopButton.interactable = true;
        if (GameManager.lotteryTickets >= 1)
        {
            StartWheel();
        }
    }
    // Update is called once per frame
    void Update()
    {
        if (rotate)
        {
            // temTime ramps at 0.6 per second, so full speed comes after about 1.7 seconds, and
            // Lerp clamps a value slightly past 1.
            if (temTime < 1)
            {
                temTime += 0.6f * Time.deltaTime;
            }
            currentSpeed = Mathf.Lerp(0, speed, temTime);
            // Rotation is not scaled by deltaTime, so speed is in degrees per frame.
            target.transform.Rotate(new Vector3(0.0f, 0.0f, currentSpeed));
        }
        if (!rotate)
        {
            if(temTime > 0)
            {
                // The decay rate is rerolled each frame, so the coast-down from full speed lasts
                // between about 1.7 and 3.3 seconds and the landing segment varies.
                temTime -= Random.Range(0.3f,0.6f) * Time.deltaTime;
            }
            // Lerp clamps temTime, so currentSpeed reaches 0 once temTime drops to 0 or below.
            currentSpeed = Mathf.Lerp(0, speed, temTime);
            if (currentSpeed < 1)
            {
                aud.volume = 0.3f;
            }
            target.transform.Rotate(new Vector3(0.0f, 0.0f, currentSpeed));
        }
    }
    public void StopWheel()
    {
        if (!rotate)
            return;
        aud.PlayOneShot(clip[1]);
        aud.volume = 0.5f;
        paid = false;
        rotate = false;
        // Keeps the stop button disabled for five seconds after each stop.
        StartCoroutine("ButtonHold");
    }
    public void StartWheel()
    {
        aud.volume = 1f;
        aud.loop = true;
        aud.Play();
        paid = true;
        // Update overwrites currentSpeed from temTime on the next frame, and temTime is not reset,
        // so a restart ramps up from wherever the previous decay left it.
        currentSpeed = 0.2f;
        rotate = true;
    }

    private void OnTriggerStay2D(Collider2D col)
    {
        // Only a fully stopped wheel pays out, and while it still turns, the segment under it is
        // ignored.
        if(currentSpeed > 0)
        {
            return;
        }
        aud.loop = false;
        if (col.gameObject.name == "1")
        {
            // paid stays false only between StopWheel and the first award, so each stop pays out
            // once.
            if (!paid)
            {
                wonText.text = "Life";
                paid = true;
                aud.PlayOneShot(clip[3]);
                GM.Refresh();
            }
        }
        else if (col.gameObject.name == "2")
        {
            if (!paid)
            {
                wonText.text = "TRY AGAIN";
                Common();
            }
        }
        else if (col.gameObject.name == "3")
        {
            if (!paid)
            {
                GM.coins += 100;
                wonText.text = "100 COINS";
                Common();
            }
        }
        else if (col.gameObject.name == "4")
        {
            if (!paid)
            {
                // The net gain is two tokens, because RunSlot then spends one: 1 ticket becomes 4,
                // then 3.
                GameManager.lotteryTickets += 3;
                wonText.text = "3+ TOKENS";
                Common();
            }
        }
        else if (col.gameObject.name == "5")
        {
            if (!paid)
            {
                wonText.text = "500 COINS";
                GM.coins += 500;
                Common();
            }
        }
        else if (col.gameObject.name == "6")
        {
            if (!paid)
            {
                wonText.text = "TRY AGAIN";
                Common();
            }
        }
        else if (col.gameObject.name == "7")
        {
            if (!paid)
            {
                GM.coins += 200;
                wonText.text = "200 COINS";
                Common();
            }
        }
        else if (col.gameObject.name == "8")
        {
            if (!paid)
            {
                // Doubles the balance, so 150 coins become 300.
                GM.coins = GM.coins * 2;
                wonText.text = "COINS x 2";
                Common();
            }
        }
    }
    void Common()
    {
        StartCoroutine("RunSlot");
        if(aud == null)
        {
            aud = gameObject.GetComponent<AudioSource>();
        }
        aud.PlayOneShot(clip[2]);
        paid = true;

    }
    IEnumerator ButtonHold()
    {
        stopButton.interactable = false;
        yield return new WaitForSeconds(5f);
        stopButton.interactable = true;
    }
    IEnumerator RunSlot()
    {
        // The ticket is spent as soon as the prize is shown, before the two-second pause.
        GameManager.lotteryTickets -= 1;
        yield return new WaitForSeconds(2f);
        if (GameManager.lotteryTickets >= 1)
        {
            wonText.text = ". . X . .";
            StartWheel();
        }
        else
        {
            GM.EnemyHit();
        }
        
    }

}

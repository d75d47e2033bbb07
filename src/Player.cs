/*
 * Drives the player: while the mouse or touch is held, it slides horizontally toward the pointer
 * and fires pooled bullets on a cooldown, and trigger hits collect coins and lottery tickets. The
 * fire delay comes from the saved "firespeed" value, read in Start and again in UpdateValues.
 * BulletsGenerate must fill the 30-bullet pool before Shoot runs, since Shoot indexes it directly.
 * Input is ignored unless GameManager reports a running game with the lottery and refresh panels
 * hidden.
 */
using System.Collections.Generic;
using UnityEngine;

public class Player : MonoBehaviour
{
    public float speed = 50.0f;
    public float bulletSpeed = 5.0f;
    public float shootingspeed = 0.5f;
    public float playerSpeed = 5.0f;
    public float delay;
    int bulletDamage = 1;
    public GameObject bullplace;
    public GameObject[] bulletPrefab;
    List<GameObject> bulletBank = new List<GameObject>();
    GameManager GM;
    AudioSource aud;
    public AudioClip[] clip;

    // Start is called before the first frame update
    void Start()
    {
        aud = gameObject.GetComponent<AudioSource>();
        GM = GameObject.Find("GameManager").GetComponent<GameManager>();
        
        shootingspeed = PlayerPrefs.GetFloat("firespeed", 0.6f);
    }
    public void BulletsGenerate()
    {
        int i = PlayerPrefs.GetInt("selectedPlayer",0);
        for (int j = 0; j < 30; j++)
        {
            GameObject bullet = Instantiate(bulletPrefab[i], Vector3.zero, Quaternion.identity);
            bulletBank.Add(bullet);
            bullet.transform.rotation = bulletPrefab[i].transform.rotation;
            bullet.GetComponent<BulletScript>().speed = bulletSpeed;
            bullet.GetComponent<BulletScript>().damage = bulletDamage;
            bullet.SetActive(false);
        }
    }
    public void UpdateValues()
	{
        shootingspeed = PlayerPrefs.GetFloat("firespeed", 0.6f);
    }
    // Update is called once per frame
    void Update()
    {
        if (!GM.Game || GM.lotteryPanel.activeSelf || GM.refreshPanel.activeSelf)
            return;
        if (Input.GetMouseButton(0))
        {
            Vector3 touch = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            // Moves 20% of the remaining gap each frame, easing in: heading from x 0 toward a
            // touch at x 5, the player goes to 1, then 1.8.
            float pos = Mathf.Lerp(transform.position.x, touch.x, 0.2f);

            Vector3 tempVect = transform.position;
            tempVect.x = pos;
            transform.position = tempVect;

            if (delay <= 0)
            {
                Shoot();
            }
            else
            {
                delay -= Time.deltaTime;
            }
        }
        else
        {
            PlayerAnimation.IdleAnim();
            // The cooldown keeps running while nothing is pressed, so the first shot after
            // touching again can fire at once.
            if (delay > 0)
            {
                delay -= Time.deltaTime;
            }
          
        }


    }
    void Shoot()
    {
        PlayerAnimation.ShootAnim();
        
        // Reuses the first inactive bullet. When all 30 are in flight, no bullet or sound is
        // produced, though the delay still resets.
        for (int i = 0; i < 30; i++)
        {

            if (!bulletBank[i].activeSelf)
            {
                aud.PlayOneShot(clip[2]);
                bulletBank[i].SetActive(true);
                bulletBank[i].transform.position = bullplace.transform.position;
                break;
            }
        }
        delay = shootingspeed;
    }
    private void OnTriggerEnter2D(Collider2D col)
    {
        if(col.tag == "Coin")
        {
            // The clip indices are fixed: 0 for coins, 1 for tickets and 2 for shots, so the array
            // needs at least three entries.
            aud.PlayOneShot(clip[0]);
            Destroy(col.gameObject);
            GM.coins++;
        }
        else if(col.tag == "lottery")
        {
            aud.PlayOneShot(clip[1]);
            GameManager.lotteryTickets++;
            Destroy(col.gameObject);
        }
    }
}

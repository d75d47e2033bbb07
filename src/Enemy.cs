/*
 * Drives a bouncing enemy that walks sideways between two walls, takes bullet damage and reports
 * its death to the GameManager. Start randomises its fall rate and walk speed. Update redraws the
 * health label and colour, moves the enemy and removes it once health reaches 0. The trigger
 * handler reacts to bullets, ground, walls, the refresh blast and the player. Each point of damage
 * dealt, and any health left when the blast kills it, is added to the shared GameManager score.
 */
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Enemy : MonoBehaviour
{
    float speed;
    float moveSpeed;
    public Text healthText;
    Rigidbody2D rb;
    GameManager GM;
    public bool right;
    public bool left;
    public int health;
    public int maxhealth;
    public Canvas can;
    SpriteRenderer sprite;
    public Animator anim;
    AudioSource aud;
    
    public AudioClip[] clip;
    
    public GameObject particles;
    public GameObject dustParticle;
    public Transform dustPos;


    void Start()
    {
        aud = gameObject.GetComponent<AudioSource>();
        // Each enemy falls at a different rate, and every landing rerolls this in a slightly
        // narrower range.
        GetComponent<Rigidbody2D>().gravityScale = Random.Range(0.35f, 0.55f);
        sprite = GetComponent<SpriteRenderer>();
        health = maxhealth;
        healthText.text = health.ToString();
        GM = GameObject.Find("GameManager").GetComponent<GameManager>();
        rb = GetComponent<Rigidbody2D>();
        moveSpeed = Random.Range(0.7f, 0.85f);
    }

    void Update()
    {
        ChangeColor();
        healthText.text = health.ToString();
        if (health <= 0)
        {
            Instantiate(particles, transform.position, transform.rotation);
            GM.DieEnemy(gameObject);
            // Vibration is on by default, and only a stored value of 10 or less turns it off.
            if (PlayerPrefs.GetInt("vib",100) > 10)
            {
                Handheld.Vibrate();
            }
            Destroy(gameObject);
        }
        // Uses the speed set on the previous frame, so the first frame does not move and a wall
        // bounce takes effect one frame later.
        transform.position += transform.right * speed * Time.deltaTime;
        if (right)
        {
            speed = moveSpeed;
            return;
        }
        speed = -moveSpeed;
    }
    void ChangeColor()
    {
        int fullHealth = PlayerPrefs.GetInt("level", 1) * 5;
        // The division is on integers before the result becomes a float: at level 2 full health is
        // 10, so health 7 gives 700 / 10 = 70 and the sprite turns red.
        float percent = health * 100 / fullHealth;
        // Health below 5 always shows green, whatever the level.
        if (health < 5)
        {
            percent = 1;
        }

        if (percent < 20)
        {
            sprite.color = Color.green;
            return;
        }
        if (percent < 40)
        {
            sprite.color = Color.blue;
            return;
        }
        if (percent < 60)
        {
            sprite.color = Color.magenta;
            return;
        }
        if (percent < 80)
        {
            sprite.color = Color.red;
            return;
        }
        sprite.color = Color.black;
    }
    private void OnTriggerEnter2D(Collider2D collider)
    {
        if (collider.tag == "Bullet")
        {
            int tmpHealth = health;
            health -= collider.gameObject.GetComponent<BulletScript>().damage;
            if (health < 0)
            {
                health = 0;
            }
            // Score grows by the damage actually taken: health 3 hit for 5 is clamped to 0 and
            // adds 3, not 5.
            GameManager.score += tmpHealth - health;
            
            collider.gameObject.SetActive(false);
        }
        if (collider.tag == "Land")
        {
            aud.PlayOneShot(clip[0]);
            Instantiate(dustParticle, dustPos.position, dustPos.rotation);
            Vector2 velocity = rb.velocity;
            GetComponent<Rigidbody2D>().gravityScale = Random.Range(0.4f, 0.55f);
            // Every landing relaunches the enemy upward at 5 to 8 units per second, which keeps it
            // bouncing.
            velocity.y = Random.Range(5f, 8f);           

            rb.velocity = velocity;
            if (gameObject.name == "Bigenemy(Clone)" || gameObject.name == "BBigenemy(Clone)")
            {
                collider.gameObject.GetComponent<Animator>().Play("scene_move");
            }
        }
        if (collider.tag == "LeftWall")
        {
            left = false;
            right = true;
        }
        if (collider.tag == "RightWall")
        {
            left = true;
            right = false;
        }
        if (collider.gameObject.name == "refresh_blast(Clone)")
        {
            aud.PlayOneShot(clip[1]);
            GM.DieEnemy(gameObject);
            GameManager.score += health;
            Destroy(gameObject);
        }
        if (collider.tag == "Player")
        {
            GM.PauseEnemies();
            GM.OpenLotteryLater();
            GM.refreshPanel.SetActive(true);
        }
    }

}

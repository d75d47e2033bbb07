/*
 * Moves a projectile upward each frame, takes its damage from the saved firepower setting, and
 * deactivates it above y = 8.
 */
using UnityEngine;

public class BulletScript : MonoBehaviour
{

    public float speed;
    public int damage;
    void Start()
    {
        
        damage = Mathf.RoundToInt(PlayerPrefs.GetFloat("firepower", 1));
    }

    
    void Update()
    {
        transform.position += Vector3.up * speed * Time.deltaTime;
        if (gameObject.transform.position.y > 8)
        {
            gameObject.SetActive(false);
        }
    }
}

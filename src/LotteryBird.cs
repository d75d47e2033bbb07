/*
 * Moves the object along its local right axis at speed units per second. A trigger tagged Bullet
 * spawns the ticket prefab at its position and destroys the object.
 */
using UnityEngine;

public class LotteryBird : MonoBehaviour
{
    public float speed = 1.0f;
    public GameObject lotteryTicketPrefab;

    void Update()
    {
        transform.position += transform.right * speed * Time.deltaTime;

    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.tag == "Bullet")
        {
            Instantiate(lotteryTicketPrefab, transform.position, Quaternion.identity);
            Destroy(gameObject);
        }
    }
}

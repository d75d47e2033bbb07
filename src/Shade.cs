/*
 * Applies the static show and hide requests set by PlayerAnimation in FixedUpdate, clearing each
 * one; if both arrive in one step, hide runs last and wins.
 */
using UnityEngine;

public class Shade : MonoBehaviour
{
    public static bool spriteShow;
    public static bool spriteHide;
    void Start()
    {
        spriteHide = true;
    }

    private void FixedUpdate()
    {
        if (spriteShow)
        {
            spriteShow = false;
            gameObject.GetComponent<SpriteRenderer>().enabled = true;
        }
        if (spriteHide)
        {
            spriteHide = false;
            gameObject.GetComponent<SpriteRenderer>().enabled = false;
        }
    }
}

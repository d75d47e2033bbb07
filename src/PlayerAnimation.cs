using UnityEngine;

public class PlayerAnimation : MonoBehaviour
{

    /// <summary>
    /// Static so ShootAnim and IdleAnim can be called without a reference. They need an enabled
    /// instance to have set it first.
    /// </summary>
    static Animator anim;
    void OnEnable()
    {
       anim = gameObject.GetComponent<Animator>();
    }

   public static void ShootAnim()
	{
        Shade.spriteShow = true;
        anim.SetBool("shoot", true);
	}

    public static void IdleAnim()
	{
        Shade.spriteHide = true;
        anim.SetBool("shoot", false);
	}
    
}

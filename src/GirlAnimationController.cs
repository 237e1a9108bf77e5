/*
 * Switches the character's Animator between idle and four walk directions. Each Play method fires
 * its trigger only when layer 0 is not already in the matching state, so calling it every frame
 * does not queue the trigger again. The Animator is fetched in Start, so these methods must not be
 * called before Start runs.
 */
using UnityEngine;

public class GirlAnimationController : MonoBehaviour
{
	private Animator anim;
	public float GirlAnimSpeed = 1f;
	#region Methods
	// Use this for initialization
	void Start ()
	{
		InitGirl();
	}

	public void PlayGirlIdle()
	{
		if(!anim.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
		{
			anim.SetTrigger("Idle");
		}
	}

	public void PlayGirlFront()
	{
		if(!anim.GetCurrentAnimatorStateInfo(0).IsName("Front_walk"))
		{
			anim.SetTrigger("FrontWalk");
		}
	}

	public void PlayGirlBack()
	{
		if(!anim.GetCurrentAnimatorStateInfo(0).IsName("Back_walk"))
		{
			anim.SetTrigger("BackWalk");
		}
	}

	public void PlayGirlLeft()
	{
		if(!anim.GetCurrentAnimatorStateInfo(0).IsName("Left_walk"))
		{
			anim.SetTrigger("LeftWalk");
		}
	}

	public void PlayGirlRight()
	{
		if(!anim.GetCurrentAnimatorStateInfo(0).IsName("Right_walk"))
		{
			anim.SetTrigger("RightWalk");
		}
	}

	private void InitGirl()
	{		
		anim = GetComponent<Animator>();		
		// Read once at start, so later changes to GirlAnimSpeed do not reach the Animator.
		anim.SetFloat("AnimationSpeed", GirlAnimSpeed);
	}
	#endregion
}

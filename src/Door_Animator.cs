/*
 * Plays an open or shut clip and sound, chosen by shut. After the clip's length it sends MoveDone
 * with 1 to each listed switch and flips shut.
 */
using UnityEngine;
using System.Collections;

public class Door_Animator : MonoBehaviour
{
	public bool shut;
	public GameObject[] switches;
	public AnimationClip openAnim;
	public AnimationClip shutAnim;
	public AudioClip openSFX;
	public AudioClip shutSFX;
	
	void Start()
	{
		
	}
	
	public void Activate()
	{
		if (shut)
		{
			animation.clip = openAnim;
			audio.clip = openSFX;
		}
		
		if (!shut)
		{
			animation.clip = shutAnim;
			audio.clip = shutSFX;
		}
		
		animation.Play();
		audio.Play();
		
		StartCoroutine( SetSwitches() );
	}
	
	public IEnumerator SetSwitches()
	{
		yield return new WaitForSeconds(animation.clip.length);
		
		for (int i = 0; i < switches.Length; i++)
		{
			if (switches[i] != null)
			{
				switches[i].SendMessage("MoveDone", 1);
			}
		}
		
		// shut changes only after the wait, so a second Activate during the animation picks the
		// same direction again.
		shut = !shut;
	}
}

/*
 * Plays the up or down animation and sound, and flips down at once. After the length of the
 * default clip, it sends MoveDone with 1 to each listed switch.
 */
using UnityEngine;
using System.Collections;

public class Elevator_Animator : MonoBehaviour
{
	public bool down;
	public GameObject[] switches;
	
	void Start()
	{
		
	}
	
	public void Activate()
	{
		audio.Play();
		if (down)		animation.Play("Elevator_Up");
		if (!down)		animation.Play("Elevator_Down");
		
		down = !down;
		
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
	}
}

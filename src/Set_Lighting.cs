/*
 * When the player enters this trigger, the sun toggles between on and off.
 */
using UnityEngine;

public class Set_Lighting : MonoBehaviour
{
	void OnTriggerEnter(Collider other)
	{
		if (other == Player.Instance.collider)
		{
			if (Sun_Settings.sunEnabled == true)
			{
				Sun_Settings.Instance.SunOff();
			}
			else
			{
				Sun_Settings.Instance.SunOn();
			}

		}
	}
}

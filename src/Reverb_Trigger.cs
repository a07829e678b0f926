/*
 * Enables this object's AudioReverbZone only while Player.Instance's collider is inside the
 * trigger; the zone starts disabled.
 */
using UnityEngine;

public class Reverb_Trigger : MonoBehaviour
{
	private AudioReverbZone reverb;
	
	void Awake()
	{
		reverb = gameObject.GetComponent<AudioReverbZone>();
	}
	
	void Start()
	{
		reverb.enabled = false;
	}
	
	void OnTriggerEnter(Collider other)
	{
		if (other == Player.Instance.collider)
		{
			reverb.enabled = true;
		}
	}
	
	void OnTriggerExit(Collider other)
	{
		if (other == Player.Instance.collider)
		{
			reverb.enabled = false;
		}
	}
}

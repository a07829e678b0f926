using System.Collections;
using UnityEngine;

public class Trigger_Activator : MonoBehaviour
{
	public GameObject[] activates;
	public bool deactivate = false;
	public bool oneShot = false;
	public float delay = 0.1f;
	public AudioClip triggerSFX;
	public float volSFX = 1f;
	private bool ready;
	private Collider playerCollider;
	private GameObject thisObj;

	void Awake()
	{
		thisObj = gameObject;
		playerCollider = GameObject.Find("PLAYER").collider;
	}

	void Start()
	{
		ready = true;
	}

	IEnumerator OnTriggerEnter(Collider other)
	{
		// ready blocks re-triggering until the player has left and delay has passed, or an
		// Activate message has come.
		if (ready && other == playerCollider)
		{
			ready = false;
			if (oneShot == true)
			{
				// A one-shot trigger disables its own collider; a later Activate message turns it
				// back on and makes it ready.
				collider.enabled = false;
			}

			if (triggerSFX != null)
				AudioSource.PlayClipAtPoint(triggerSFX, transform.position, volSFX);
			// Targets receive Activate after delay seconds; null entries are skipped.
			yield return new WaitForSeconds(delay);

			for (int i = 0; i < activates.Length; i++)
			{
				if (activates[i] != null)
					activates[i].SendMessage("Activate", thisObj);
			}
		}
		yield return null;
	}

	IEnumerator OnTriggerExit(Collider other)
	{
		if (other == playerCollider)
		{
			yield return new WaitForSeconds(delay);
			ready = true;

			// With deactivate set, leaving sends Deactivate to every target and plays the sound
			// again.
			if (deactivate)
			{

				for (int i = 0; i < activates.Length; i++)
				{
					if (activates[i] != null)
						activates[i].SendMessage("Deactivate");
				}

				if (triggerSFX != null)
					AudioSource.PlayClipAtPoint(triggerSFX, transform.position, volSFX);
			}
		}
		yield return null;
	}

	void Reset()
	{
	}

	void Activate()
	{
		collider.enabled = true;
		// A disabled collider gets no exit, so the one-shot is made ready here.
		ready = true;
	}

	void OnDrawGizmos()
	{
		Gizmos.color = new Color(1, 0, 0, 0.5f);
		Gizmos.DrawWireCube(transform.position, collider.bounds.size);
	}
}

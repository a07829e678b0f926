/*
 * On a collision whose squared relative speed exceeds threshold, it plays a random hitSFX clip at
 * this object. It then ignores further hits for half that clip's length.
 */
using System.Collections;
using UnityEngine;

public class RigidBody_Contact_SFX : MonoBehaviour
{
	public AudioClip[] hitSFX;
	private int i = 0;
	private bool isPlaying = false;
	private float vol = 1.0f;
	public float threshold;

	void Start()
	{
		isPlaying = false;
	}

	IEnumerator OnCollisionEnter(Collision collision)
	{
		// The test uses squared speed, so a hit at speed 3 needs threshold below 9.
		if (collision.relativeVelocity.sqrMagnitude > threshold)
		{
			if (!isPlaying)
			{
				isPlaying = true;
				i = Random.Range(0, hitSFX.Length);
				AudioSource.PlayClipAtPoint(hitSFX[i], transform.position, vol);
				yield return new WaitForSeconds(hitSFX[i].length * 0.5f);
				isPlaying = false;
			}
		}
	}

}

/*
 * Ends the run when the object named PLAYER touches this object, by collision or by trigger: it
 * sets Player.Instance.IsDead, plays the death sound at the main camera, starts a one-second fade
 * and reloads scene 0 two seconds later.
 */
using UnityEngine;
using System.Collections;

public class Kill_Collider : MonoBehaviour
{
	private Collider playerCollider;
	public AudioClip deathSFX;
	private bool triggered;
	
	void Start() {
		playerCollider = GameObject.Find("PLAYER").collider;
	}
	
	IEnumerator OnCollisionEnter(Collision other) {
		if (other.collider == playerCollider) {
			Player.Instance.IsDead = true;
			// The triggered flag lets only the first contact play the sound and schedule the
			// reload; later contacts still set IsDead.
			if(triggered == false) {
				triggered = true;
				AudioSource.PlayClipAtPoint(deathSFX, Camera.main.transform.position);
				StartCoroutine(Fade_VFX.FadeToBlack(1.0f, false));
				yield return new WaitForSeconds(2.0f);
				Application.LoadLevel(0);
			}
		}
	}
	
	IEnumerator OnTriggerEnter(Collider other) {
		if (other == playerCollider) {
			Player.Instance.IsDead = true;
			if(triggered == false) {
				triggered = true;
				AudioSource.PlayClipAtPoint(deathSFX, Camera.main.transform.position);
				StartCoroutine(Fade_VFX.FadeToBlack(1.0f, false));
				yield return new WaitForSeconds(2.0f);
				Application.LoadLevel(0);
			}
		}
	}
}

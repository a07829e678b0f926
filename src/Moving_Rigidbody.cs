/*
 * Moves or rotates a rigidbody through a list of waypoints, one leg per Activate call. Start turns
 * position offsets into absolute points. Activate starts a coroutine that unpauses the body, and
 * FixedUpdate drives it along the shared target each physics step while paused is false. On
 * arrival the coroutine notifies switches and, for flagged steps, other objects. It then advances
 * next, wrapping to 0, and pauses again.
 */
using UnityEngine;
using System.Collections;

public class Moving_Rigidbody : MonoBehaviour
{
	private Rigidbody rBody;
	public Vector3[] wayPoint;
	private Vector3 target;
	private Quaternion targetRot;
	private int next;
	private float dist;
	public float speed = 1.0f;
	public float pause = 2.5f;
	public bool loop;
	public bool paused = true; // = false for activation type waypoint mover
	public GameObject[] switches;
	public AudioClip startSFX;
	public AudioClip stopSFX;
	public bool rotator;
	public GameObject callback;
	public GameObject[] activateOther;
	public bool[] activateSteps;
	public bool continuous;
	private Quaternion relative;
	
	void Start() {
		rBody = rigidbody;
		next = 0;
		// Offsets are cumulative: each waypoint is relative to the one before, and the first is
		// relative to the start position. For example, a start of (0,0,0) with offsets
		// (0,2,0),(3,0,0) gives (0,2,0),(3,2,0). Rotator waypoints stay as Euler angles.
		while(next < wayPoint.Length){
			if (rotator == false) {
				if (next == 0) {
					wayPoint[next] = rBody.position + wayPoint[next];
				} else {
					wayPoint[next] = (wayPoint[(next - 1)] + wayPoint[next]);
				}
			}
			next++;
		}
		next = 0;
		if (paused == false) {
			Activate(null);
		}
	}
	
	IEnumerator MovePlatform() {
		paused = false;
		if (startSFX != null) {
			AudioSource.PlayClipAtPoint(startSFX, rBody.position);
		}
		audio.Play();
		while(paused == false){
			dist = (rBody.position - wayPoint[next]).sqrMagnitude;
			target = (wayPoint[next] - rBody.position);
			target.Normalize();
			// The test uses squared distance, so 0.005 means within about 0.07 units.
			if (dist < 0.005f) {
				audio.Pause();
				int i;
				for (i = 0; i < switches.Length; i++) {
					if (switches[i] != null) {
						switches[i].SendMessage("MoveDone", next);
					}
				}
				for (i = 0; i < activateOther.Length; i++) {
					// activateSteps is indexed by waypoint, so it needs at least as many entries
					// as wayPoint whenever activateOther has entries.
					if (activateOther[i] != null && activateSteps[next] == true) {
						activateOther[i].SendMessage("Activate", this.gameObject);
					}
				}
				if (next < wayPoint.Length) {
					next ++;
				}
				if (next == wayPoint.Length) {
					next = 0;
				}
				paused = true;
				if (stopSFX != null) {
					AudioSource.PlayClipAtPoint(stopSFX, rBody.position);
				}
				CameraShake.shakeInt = 0.01f;
			}
			yield return null;
		}
	}
	
	IEnumerator RotatePlatform() {
		paused = false;

		target = wayPoint[next]; 

		Quaternion currentRot = rBody.transform.localRotation;
		// The waypoint is read as Euler angles and composed with the current local rotation to
		// give the goal rotation. dist is the angle left to reach it, and FixedUpdate refreshes
		// it.
		targetRot = Quaternion.Euler(wayPoint[next]);
		relative = currentRot * targetRot;
		dist = Quaternion.Angle(rBody.transform.localRotation, relative);
		Debug.Log("Rot: " + currentRot.eulerAngles + "TargetRot: " + targetRot.eulerAngles + " Relative: " + Quaternion.Angle(rBody.transform.localRotation, relative));
		targetRot = relative;
		if (startSFX != null) {
			AudioSource.PlayClipAtPoint(startSFX, rBody.position);
		}
		audio.Play();
		while(paused == false){
			// With continuous set this branch never runs, so the leg never ends and the platform
			// keeps turning.
			if (dist < 0.25f && continuous == false) {
				audio.Pause();
				int i;
				for (i = 0; i < switches.Length; i++) {
					if (switches[i] != null) {
						switches[i].SendMessage("MoveDone", next);
					}
				}
				for (i = 0; i < activateOther.Length; i++) {
					if (activateOther[i] != null && activateSteps[next] == true) {
						activateOther[i].SendMessage("Activate", this.gameObject);
					}
				}
				if (next < wayPoint.Length) {
					next ++;
				}
				if (next == wayPoint.Length) {
					next = 0;
				}
				paused = true;
				if (stopSFX != null) {
					AudioSource.PlayClipAtPoint(stopSFX, rBody.position);
				}
			}
			yield return null;
		}
	}
	
	void FixedUpdate() {
		if (paused == false) {
			if (rotator == false) {
				rBody.MovePosition(rBody.position + target * Time.deltaTime * speed);
			} else {
				Quaternion deltaRotation = Quaternion.Euler(target * Time.deltaTime * speed);
				if (rigidbody) {
					rBody.MoveRotation(rBody.rotation * deltaRotation);
				}
				dist = Quaternion.Angle(rBody.transform.localRotation, relative);
			}
		}
	}
	
	public void Activate (GameObject sender) {
		callback = sender;
		if (rotator == false) {
			StartCoroutine(MovePlatform());
		} else {
			StartCoroutine(RotatePlatform());
		}
	}
}

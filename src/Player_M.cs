/*
 * Drives a first-person player through a CharacterController. The Look coroutine turns the main
 * camera toward the cursor and sets lookDir and lookingAt. The Move coroutine turns mouse buttons
 * into speed and moveDir, and FixedUpdate adds gravity and moves the controller. The left button
 * walks forward and jumps over drops, and the right button backs up. Either button near a
 * non-kinematic rigidbody halves maxSpeed and pushes that body with AddForce. Many flags and stats
 * are static, so every instance shares them.
 */
using UnityEngine;
using System.Collections;

public class Player_M : MonoBehaviour
{
	public Transform lookingAt;
	public static bool playerDead;
	public static bool playerLook;
	public static bool playerMove;
	public static bool submerged;
	public static bool climbing;
	public static bool bySwitch;
	public Rigidbody pushBody;
	public float touchDist;
	public Vector3 checkFloor;
	public float speed;
	public bool canJump;
	public float jump;
	public float force;
	public Vector3 moveDir = new Vector3(0,0,0);
	public Vector3 lookDir = new Vector3(0,0,0);
	public float lookSens;
	public Vector3 gravity;
	public static float life = 100;
	public static float oxygen = 100;
	public static float maxSpeed = 6.0f;
	private Transform camPlayer;
	private CharacterController controller;
	public bool falling;
	private float fallHeight;
	private Transform tfm;
	private float bob;
	public AudioClip footstepSFX;
	public AudioClip jumpSFX;
	public AudioClip landSFX;
	public AudioClip climbSFX;
	
	void Start () {
		controller = GetComponent<CharacterController>();
		tfm = transform;
		camPlayer = Camera.main.transform;
		Init();
	}

	/// <summary>
	/// Resets the static stats as well, clearing values left from an earlier scene. The footstep
	/// clip starts playing muted, and Move raises its volume with speed.
	/// </summary>
	void Init() {
		life = 100;
		oxygen = 100;
		gravity = Physics.gravity;
		speed = 0;
		maxSpeed = 6;
		submerged = false;
		climbing = false;
		canJump = true;
		falling = false;
		playerLook = true;
		playerMove = true;
		force = 2;
		audio.clip = footstepSFX;
		pushBody = null;
		audio.volume = 0;
		audio.Play();
		StartCoroutine(Look());
		StartCoroutine(Move());
	}

	void FixedUpdate(){
		if (climbing == false) {
			// Gravity builds up in moveDir every physics step while not climbing. Move overwrites
			// moveDir from input while grounded, which drops the built-up fall speed.
			moveDir += gravity * Time.deltaTime;
		}
		// Code to push things when walking into them
		if (pushBody != null) {
			pushBody.AddForce(moveDir * force);
		}
		controller.Move(moveDir * Time.deltaTime);
	}

	IEnumerator Move() {
		while (playerMove == true) {
			// Bob player cam based on importance of motion
			bob = Mathf.Lerp(bob, -moveDir.y * 0.1f, Time.deltaTime * 2);
			
			// Footstep volume follows speed: speed 1 gives 0.6, and about 1.67 or more gives full
			// volume. Pitch stays 0.25 above volume.
			audio.volume = Mathf.Min(Mathf.Abs(speed * 0.6f), 1);
			audio.pitch = 0.25f + audio.volume;
			
			
			// A jump still rising counts as off the ground, even before a physics step has moved
			// the controller.
			if (controller.isGrounded == true && (canJump == true || moveDir.y <= 0)) {
				falling = false;
				if (audio.clip != footstepSFX) {
					audio.clip = footstepSFX;
					audio.Play();
				}
				if (canJump == false) {
					canJump = true;
					// Landing flips canJump back. A jump still rising skips this branch (see
					// above), so moveDir is not upward here and the land sound plays.
					if (moveDir.y > 0) {
						AudioSource.PlayClipAtPoint(jumpSFX, tfm.position);
					} else {
						AudioSource.PlayClipAtPoint(landSFX, tfm.position);
					}
				}
				if (speed > 0) {
					// Head bob: the camera sits 0.7 above the player and swings by a sine of time
					// scaled by bob, which grows with downward speed.
					camPlayer.position = new Vector3(camPlayer.position.x, tfm.position.y + 0.7f + Mathf.Sin(Time.time * 8) * bob, camPlayer.position.z);
				}
				// Walk into/over stuff
				if (Input.GetMouseButton(0)) {
					if (speed < maxSpeed) {
						speed = Mathf.Lerp(speed, maxSpeed, Time.deltaTime * 2);
					}
					moveDir = lookDir * speed;
					// touchDist is a squared distance set by Look, so 1 here means within 1 unit,
					// and 1.5 below means about 1.22 units.
					if (lookingAt && lookingAt.rigidbody && !lookingAt.rigidbody.isKinematic && touchDist < 1 && pushBody == null) {
						// Checking pushBody == null keeps this from halving twice. The halving is
						// undone only where pushBody is cleared below, once no button is held.
						maxSpeed *= 0.5f;
						force = 2;
						pushBody = lookingAt.rigidbody;
					}
					// Probes half a unit ahead at the player's height. A drop of more than 1.75
					// below that point, at a speed above 1, triggers a jump.
					checkFloor = tfm.position + (lookDir * 0.5f);
					checkFloor.y = tfm.position.y;
					RaycastHit hit;
					if (Physics.Raycast(checkFloor, -Vector3.up, out hit)) {
             			float distanceToGround = hit.distance;
						if (distanceToGround > 1.75f && canJump == true && speed > 1) {
							 Jump();
						}
					}
				}
				else {
					// Push or pull stuff
					if (Input.GetMouseButton(1)) {
						if (speed > -maxSpeed * 0.5f) {
							speed = Mathf.Lerp(speed, -maxSpeed * 0.5f, Time.deltaTime * 2);
						}
						moveDir = lookDir * speed;
						if (lookingAt && lookingAt.rigidbody && !lookingAt.rigidbody.isKinematic && touchDist < 1.5f && pushBody == null) {
							maxSpeed *= 0.5f;
							force = 10;
							pushBody = lookingAt.rigidbody;
						}
					}
					if (!Input.GetMouseButton(1)) {
						if (pushBody != null) {
							pushBody = null;
							maxSpeed *= 2;
						}
						// With no button held, speed falls by 10 per second down to zero. A
						// negative speed left from backing up is set straight to 0.
						if (speed > 0) {
							speed -= Time.deltaTime * 10;
						} else {
							speed = 0;
						}
						moveDir = lookDir * speed;
					}
				}
			} else {
				if (climbing == false) {
					audio.volume = Mathf.Lerp(audio.volume, 0, Time.deltaTime * 6);
					falling = true;
				}
				// Climbing stuff
				if (climbing == true) {
					if (audio.clip == footstepSFX) {
						audio.clip = climbSFX;
						audio.Play();
					}
					if (Input.GetMouseButton(0)) {
						if (speed < maxSpeed) {
							speed = Mathf.Lerp(speed, maxSpeed, Time.deltaTime * 2);
						}
						// While climbing, the left button moves up at 0.2 times speed. The right
						// button uses 0.1 times a negative speed, so it moves down. Releasing both
						// gives a horizontal push along the look direction.
						moveDir = new Vector3(0, 0.2f, 0) * speed;
					} else if (Input.GetMouseButton(1)) {
						if (speed > -maxSpeed) {
							speed = Mathf.Lerp(speed, -maxSpeed, Time.deltaTime * 2);
						}
						moveDir = new Vector3(0, 0.1f, 0) * speed;
					}
					if (!Input.GetMouseButton(1) && !Input.GetMouseButton(0)) {
						speed = 0.1f;
						moveDir = new Vector3(lookDir.x, 0, lookDir.z);
					}
				}
			}
			yield return null;
		}
		Debug.Log("playerMove false");
	}
	
	void Jump() {
		canJump = false;
		moveDir.y += jump;
	}

	IEnumerator Look() {
		// deadZone is the screen centre. The farther the cursor is from it, the faster the camera
		// turns, because the Slerp rate is that distance times lookSens.
		Vector2 deadZone = new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
		Vector3 mouseOld = new Vector3 (0,0,0);
		Vector3 mouseVector = new Vector3 (0,0,0);
		Ray ray = Camera.main.ScreenPointToRay (mouseVector);
		Quaternion targetRotation = Quaternion.identity;
		float raycastDist = Camera.main.farClipPlane;
		float rotX = 0.0f;
		float rotY = 0.0f;
		while (playerLook == true){
			mouseOld = mouseVector;
			mouseVector = Input.mousePosition;
			mouseVector = new Vector3 (Mathf.Clamp(mouseVector.x, 0, Screen.width), Mathf.Clamp(mouseVector.y, 0, Screen.height), 0);
			float mDist = Vector2.Distance(mouseVector, deadZone);
			ray = Camera.main.ScreenPointToRay (mouseVector);
			RaycastHit hit;
			if (Physics.Raycast (ray, out hit)) {
				lookingAt = hit.transform;
				touchDist = (hit.point - tfm.position).sqrMagnitude;
			} else {
				// On a miss, nothing is looked at, and hit.point is set to a point along the ray at
				// the far clip distance so the camera still turns toward the cursor.
				lookingAt = null;
				hit.point = ray.GetPoint(raycastDist);
			}
			if (mouseOld != mouseVector) {
				targetRotation = Quaternion.LookRotation (hit.point - camPlayer.position);
				rotX = targetRotation.eulerAngles.x;
				rotY = targetRotation.eulerAngles.y;
				// In Unity's 0..360 Euler range, this limits pitch to 45 degrees down (0..45) and
				// 45 degrees up (315..360), and it drops roll.
				if (rotX <= 180) {
					rotX = Mathf.Clamp(rotX, 0, 45);
				}
				if (rotX >= 180) {
					rotX = Mathf.Clamp(rotX, 315, 360);
				}
				targetRotation.eulerAngles = new Vector3(rotX, rotY, 0);
			}
			camPlayer.rotation = Quaternion.Slerp(camPlayer.rotation, targetRotation, Time.deltaTime * (mDist * lookSens));
			lookDir = Camera.main.transform.TransformDirection(Vector3.forward).normalized;
			yield return null;
		}
		Debug.Log("playerLook false");
	}
	
	void OnControllerColliderHit (ControllerColliderHit touched) {
		if (touched.gameObject.rigidbody) {
			// Parenting to a rigidbody the controller touches lets the player ride moving bodies;
			// touching anything without a rigidbody unparents.
			if(tfm.parent != touched.collider.transform) {
				tfm.parent = touched.collider.transform;
			}
		} else if (tfm.parent != null) {
			tfm.parent = null;
		}
	}
	
	void OnDrawGizmos ()
	{
		Gizmos.color = Color.red;
		Gizmos.DrawRay(checkFloor, -Vector3.up * 1.0f);
	}
}

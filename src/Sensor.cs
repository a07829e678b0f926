/*
 * While the beam is on, a coroutine raycasts forward every frame and stretches the line, glow and
 * smoke to the hit point. It kills the player when the ray meets the PLAYER collider. Anything
 * staying in the trigger switches the beam on, and leaving switches it off after offDelay. Death
 * marks the player dead, fades out over two seconds and reloads scene 0.
 */
using System.Collections;
using UnityEngine;

public class Sensor : MonoBehaviour
{
	private LineRenderer laser;
	private Light glow;
	private ParticleSystem smoke;
	private Vector3 fwd;
	public bool beamOn = false;
	public float offDelay = 2f;
	public AudioClip deathSFX;
	private Collider playerCollider;

	void Awake()
	{
		laser = gameObject.GetComponent<LineRenderer>();
		glow = gameObject.GetComponentInChildren<Light>();
		smoke = gameObject.GetComponentInChildren<ParticleSystem>();
		playerCollider = GameObject.Find("PLAYER").collider;
	}

	void Start()
	{
		if (beamOn)
			Activate();
		else
			Deactivate();
	}

	IEnumerator CheckBeam()
	{
		// Deactivate clears beamOn, which ends this loop at its next check.
		while (beamOn)
		{
			laser.SetPosition(0, transform.position);
			fwd = transform.TransformDirection(Vector3.forward);
			RaycastHit hit;
			if (Physics.Raycast(transform.position, fwd, out hit))
			{
				laser.SetPosition(1, hit.point);
				smoke.transform.position = hit.point;
				glow.transform.position = Vector3.Lerp(hit.point, transform.position, 0.025f);
				glow.range = hit.distance * 1.5f;
				// Pitch drops with distance; a hit 5 units away gives 0.5.
				audio.pitch = 1f - hit.distance * 0.1f;
				smoke.transform.LookAt(transform.position);
				if (Random.value > 0.75)
				{
					smoke.Emit(1);
				}
				if (hit.collider == playerCollider)
				{
					// Death sets IsDead at once, so later frames do not start it again.
					if (!Player.Instance.IsDead)
						StartCoroutine(Death());
				}
			}
			yield return null;
		}
	}

	public void Activate()
	{
		laser.enabled = true;
		glow.enabled = true;
		beamOn = true;
		audio.Play();
		StartCoroutine(CheckBeam());
	}

	public void Deactivate()
	{
		laser.enabled = false;
		glow.enabled = false;
		beamOn = false;
		audio.Stop();
	}

	void OnTriggerStay(Collider other)
	{
		if (!beamOn)
			Activate();
	}

	IEnumerator OnTriggerExit(Collider other)
	{
		if (beamOn)
		{
			yield return new WaitForSeconds(offDelay);
			Deactivate();
		}
	}

	IEnumerator Death()
	{
		Player.Instance.IsDead = true;
		AudioSource.PlayClipAtPoint(deathSFX, Camera.main.transform.position);
		StartCoroutine(Fade_VFX.FadeToBlack(2f, false));
		yield return new WaitForSeconds(2);
		Application.LoadLevel(0);
	}
}

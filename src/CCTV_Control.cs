/*
 * Drives a security camera that sweeps and tilts until the player comes into view, then turns to
 * follow them and kills them once its beam lands. Update calls CheckFOV, which sets the shared
 * targeted flag from a cone test and a line-of-sight raycast. That flag picks Scan or TrackTarget
 * and the beam colours, and SetLaser reads it again to style the beam and start Death. Nothing
 * runs until isActive is set, either in the Inspector or through Activate.
 */
using UnityEngine;
using System.Collections;

public class CCTV_Control : MonoBehaviour 
{
	/// <summary>
	/// The base that turns sideways; CCTV, its first child, is the part that tilts.
	/// </summary>
	Transform hub;
	Transform CCTV;
	LineRenderer laser;
	Light laserLight;
	public float turnRate;
	public float tiltRate;
	public bool tiltUp;
	public bool targeted;
	public float maxTilt;
	public Transform target;
	public Transform laserSFX;
	
	public Color scanCol1;
	public Color scanCol2;
	public Color targetCol1;
	public Color targetCol2;
	
	public AudioClip alertSFX;
	public AudioClip servoSFX_01;
	public AudioClip servoSFX_02;
	public AudioClip deathSFX;
	public Material scanMat;
	public Material laserMat;

	public bool isActive;
	
	void Start()
	{
		hub = transform;
		CCTV = transform.GetChild(0);
		laser = gameObject.GetComponentInChildren<LineRenderer>();
		laserLight = gameObject.GetComponentInChildren<Light>();
		laserLight.enabled = false;
		
		if (isActive)
		{
			Activate();
		}
		
	}
	
	public void Activate()
	{
		laserLight.enabled = true;
		isActive = true;
	}
	
	void Update()
	{
		if (isActive)
		{
			CheckFOV();
			
			if (!targeted)
			{
				Scan();
				laser.SetColors(scanCol1, scanCol2);
				laserLight.color = scanCol1;
				
			}
			else
			{
				TrackTarget();
				laser.SetColors(targetCol1, targetCol2);
				laserLight.color = targetCol1;
			}
			
			SetLaser();
		}
	}
	
	void CheckFOV()
	{
		Vector3 fwd = CCTV.TransformDirection(Vector3.forward);
		Vector3 toOther = (target.position - CCTV.position).normalized;
		// The dot of two unit vectors is the cosine of the angle between them, so 0.85 passes
		// targets within about 32 degrees of the head's forward axis.
		if (Vector3.Dot(fwd, toOther) > 0.85f) //is inside fov
		{
			CheckLineOfSight();
		}
		else
		{
			targeted = false;
		}
	}
	
	void CheckLineOfSight()
	{
		RaycastHit hit;
		Vector3 dir = target.position - CCTV.position;
		// A ray that hits nothing leaves targeted as it was; the servo sound plays only when
		// targeted changes from false to true.
		if (Physics.Raycast(CCTV.position, dir, out hit ))
		{
			if (hit.collider == target.collider)
			{
				if (!targeted)
				{
					targeted = true;
					
					if (Random.value > 0.5)
					{
						AudioSource.PlayClipAtPoint(servoSFX_01, CCTV.position);
					}
					else
					{
						AudioSource.PlayClipAtPoint(servoSFX_02, CCTV.position);
					}
				}
			}
			else
			{
				targeted = false;
			}
		}
	}
	
	void Scan()
	{
		hub.Rotate(0, turnRate * Time.deltaTime, 0);
		
		// The head tilts down toward maxTilt, then back up toward 1 degree; tiltUp flips at each
		// end, so the head swings between the two.
		if (!tiltUp)
		{
			if (CCTV.eulerAngles.x <= maxTilt)
			{
				CCTV.Rotate(Vector3.right * Time.deltaTime * tiltRate);
			}
		}
		
		if (CCTV.eulerAngles.x >= maxTilt)
		{
			tiltUp = true;
		}
		
		if (tiltUp)
		{
			if (CCTV.eulerAngles.x >= 1)
			{
				CCTV.transform.Rotate(Vector3.right * -Time.deltaTime * tiltRate);
			}
		}
		
		if (CCTV.eulerAngles.x <= 1)
		{
			tiltUp = false;
		}
	}
	
	void TrackTarget()
	{
		Vector3 targetDir = target.position;
		targetDir.y = hub.position.y;
		Vector3 relativePos = targetDir - hub.position;
		Quaternion rotation = Quaternion.LookRotation(relativePos);
		hub.rotation = Quaternion.Slerp(hub.rotation, rotation, Time.deltaTime * turnRate);
		
		targetDir = target.position;
		relativePos = targetDir - CCTV.position;
		rotation = Quaternion.LookRotation(relativePos);
		
		// Tilt follows the target only while the current pitch lies between 1 and maxTilt degrees.
		if (CCTV.eulerAngles.x >= 1)
		{
			if (CCTV.eulerAngles.x <= maxTilt)
			{
				CCTV.rotation = Quaternion.Slerp(CCTV.rotation, rotation, Time.deltaTime * turnRate);
			}
			
		}
	}
	
	void SetLaser()
	{
		laser.SetPosition(0, laser.transform.position);
		
		Vector3 fwd = CCTV.TransformDirection(Vector3.forward);
		RaycastHit hit;
		if (Physics.Raycast(laser.transform.position, fwd, out hit))
		{
			laser.SetPosition(1, hit.point);
			laserSFX.position = Vector3.Lerp(laserSFX.position, hit.point, Time.deltaTime);
			
			if (!targeted)
			{
				laser.material = scanMat;
				laser.SetWidth(0.01f, hit.distance * 0.5f);
				laserLight.range = hit.distance * 4;
				laserLight.spotAngle = 30;
			}
			else
			{
				laser.material = laserMat;
				laser.SetWidth(0.01f, 0.1f);
				laserLight.range = hit.distance * 8;
				
				// Death sets IsDead before its first yield, so later targeted frames skip this
				// call and only one coroutine starts.
				if (!Player.Instance.IsDead)
				{
					StartCoroutine( Death() );
				}
			}
		}
	}
	
	IEnumerator Death()
	{
		Player.Instance.IsDead = true;
		AudioSource.PlayClipAtPoint(deathSFX, Camera.main.transform.position);
		StartCoroutine( Fade_VFX.FadeToBlack(2, false) );
		// Waits the same two seconds the fade takes, then reloads scene index 0.
		yield return new WaitForSeconds(2);
		Application.LoadLevel(0);
	}
}

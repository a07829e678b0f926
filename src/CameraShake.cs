using UnityEngine;

public class CameraShake : MonoBehaviour
{
	//shake cam controller
	private Transform cam;
	private Quaternion locRot;
	private float dec = 2.5f;
	private float mag = 5f;
	/// <summary>
	/// Any script can set this above zero to start a shake. It decays each frame by 2.5 times its
	/// value per second.
	/// </summary>
	public static float shakeInt = 0;
	
	void Start()
	{
		cam = Camera.main.transform;
	}

	void LateUpdate()
	{
		if (shakeInt < 0)
			shakeInt = 0;
		
		if (shakeInt > 0)
		{
			// Decrease
			shakeInt -= dec * shakeInt * Time.deltaTime;
			
			// Shake
			locRot = cam.rotation;
			// The offsets go straight onto the raw quaternion components and scale with mag times
			// the current intensity; the result is normalized so it stays a rotation.
			locRot.x += Random.Range(-mag * shakeInt,mag * shakeInt);
			locRot.y += Random.Range(-mag * shakeInt,mag * shakeInt);
			locRot.z += Random.Range(-mag * shakeInt,mag * shakeInt);
			cam.rotation = locRot.normalized;
		}
	}
}

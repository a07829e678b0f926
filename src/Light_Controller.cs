using UnityEngine;
using System.Collections;

/// <summary>
/// Warms a light up with flicker, optionally starts a chained light halfway through, and fades out
/// after the player leaves when energySaver is set.
/// </summary>
public class Light_Controller : MonoBehaviour
{
	public bool energySaver;
	public bool on = true;
	public bool proximityDetect = true;
	public float warmUp = 5.0f;
	public float constancy = 1.0f;
	private float flicker;
	private float maxBright;
	public GameObject nextLight;
	public GameObject deactivate;
	
	void Awake()
	{
		// The collider becomes a trigger so the player can walk through it and still fire
		// OnTriggerStay and OnTriggerExit.
		collider.isTrigger = true;
		// The inspector intensity is the target brightness, read before Start or Deactivate sets
		// it to zero.
		maxBright = light.intensity;
		// The light is off until Activate warms it up, so a light enabled in the inspector with
		// on set still runs its warm-up.
		light.enabled = false;
	}
	
	void Start()
	{
		if (on == true)
		{
			Activate();
		}
		else
		{
			Deactivate();
		}
	}
	
	public void Activate()
	{
		if (!light.enabled)
		{
			StartCoroutine(LightOn());
		}
		
		if (deactivate != null)
		{
			deactivate.SendMessage("Deactivate");
		}
	}
	
	public void Deactivate()
	{
		light.enabled = false;
		light.intensity = 0;
		on = false;
	}
	
	IEnumerator LightOn()
	{
		light.intensity = 0;
		light.enabled = true;
		on = true;
		flicker = 1;
		float t = 0;
		
		// Allows for delayed activation of chained lights
		if (nextLight != null)
		{
			StartCoroutine(LightNext());
		}
		
		// Slowly warm up light intensity, flickering before fully on
		while (t < 1 && on)
		{
			// Flicker odds fall from 1 to 0 as t rises, so early frames are often cut to a
			// quarter; with warmUp 5 the ramp lasts about five seconds.
			light.intensity = Mathf.Lerp(light.intensity, maxBright, t);
			if (Random.value < flicker)
			{
				light.intensity *= 0.25f;
			}
			flicker = Mathf.Lerp(1.0f, 0.0f, t);
			t += Time.deltaTime / warmUp;
			yield return new WaitForEndOfFrame();
		}
		
		// Once light is on, keep consistent intensity, consistency based on constancy value
		while (on)
		{
			light.intensity = Mathf.Lerp(light.intensity, maxBright, Time.deltaTime);
			// With constancy 1 Random.value never exceeds it, so the light stays steady; lower
			// values dim it to 0.75 more often.
			if (Random.value > constancy)
			{
				light.intensity *= 0.75f;
			}
			yield return null;
		}
	
		// Wait to give consistent intensity time to run it's course before going into shutdown
		flicker = 0;
		// The fade-out starts warmUp seconds after on turns false; if on turns true again within
		// that wait, the loop below is skipped and the light stays lit.
		yield return new WaitForSeconds(warmUp);
		t = 0;
		// Slowly lower light intensity back down to zero, flickering much like what happens before full strength
		while (t < 1 && !on)
		{
			light.intensity = Mathf.Lerp(light.intensity, 0, t);
			if (Random.value < flicker)
			{
				light.intensity *= 0.5f;
			}
			flicker = Mathf.Lerp(0.0f, 1.0f, t);
			t += Time.deltaTime / warmUp;
			yield return new WaitForEndOfFrame();
		}
		
		// Should be off now, so deactivate light and scripts
		if (!on)
		{
			light.intensity = 0;
			light.enabled = false;
		}
	}
	
	IEnumerator LightNext()
	{
		// The next light starts halfway through this light's warm-up.
		yield return new WaitForSeconds(warmUp * 0.5f);
		nextLight.SendMessage("Activate");
		Debug.Log(gameObject.name + " Activated " + nextLight);
	}
	
	// Only for triggers so if Energy Saver is on, turns off when player leaves
	void OnTriggerStay(Collider other)
	{
		// Restarts the warm-up only when the light is off, so staying in the trigger does not
		// stack coroutines.
		if (!on && proximityDetect == true)
		{
			on = true;
			StartCoroutine(LightOn());
		}
	}
	
	void OnTriggerExit(Collider other)
	{
		if (energySaver == true)
		{
			if (on)
			{
				on = false;
			}
		}
	}
}

/*
 * Switches the level between day and night; Start picks one from LevelManager.Data. Each switch
 * toggles the light, sun shafts and sky, sets the camera's far plane, and tweens ambient and fog
 * colour toward a target. sunEnabled is static so triggers can read the state, and Instance gives
 * them this object.
 */
using System.Collections;
using UnityEngine;

public class Sun_Settings : MonoBehaviour
{
	public static Sun_Settings Instance;
	public static bool sunEnabled = false;
	public static float ambientFactor = 0.25f;
	public float ambientAmount;
	private Camera playerCam;
	private MonoBehaviour sunShafts;
	public bool daylight = false;
	Color newCol;
	float viewDist = 0f;

	void Awake()
	{
		Instance = this;
		playerCam = GameObject.Find("PlayerCamera").camera;
		sunShafts = playerCam.GetComponent("SunShafts") as MonoBehaviour;
	}

	void Start()
	{
		LevelData data = LevelManager.Data;
		ambientFactor = ambientAmount;
		RenderSettings.ambientLight = light.color * ambientFactor;
		RenderSettings.fogColor = light.color * ambientFactor;
		viewDist = playerCam.farClipPlane;
		if (data.IsDaylight == true)
		{
			SunOn();
		}
		else
		{
			SunOff();
		}
	}

	public void SunOff()
	{
		sunEnabled = false;
		light.enabled = false;
		sunShafts.enabled = false;
		Sky.instance.SetVisible(false);
		newCol = Color.black;
		// Night halves the far clip distance saved in Start, and SunOn restores it.
		playerCam.farClipPlane = viewDist * 0.5f;
		StartCoroutine(TweenLight());
	}

	public void SunOn()
	{
		light.enabled = true;
		sunEnabled = true;
		sunShafts.enabled = true;
		Sky.instance.SetVisible(true);
		newCol = light.color * ambientFactor;
		playerCam.farClipPlane = viewDist;
		StartCoroutine(TweenLight());
	}

	IEnumerator TweenLight()
	{
		float t = 0f;
		while (t < 1f)
		{
			// t rises by 0.5 per second, so the tween lasts about two seconds. Lerping from the
			// current colour eases it in, and the last pass, with t at or above 1, lands exactly
			// on newCol.
			t += Time.deltaTime * 0.5f;
			RenderSettings.ambientLight = Color.Lerp(RenderSettings.ambientLight, newCol, t);
			RenderSettings.fogColor = RenderSettings.ambientLight;
			yield return null;
		}
		daylight = sunEnabled;
		Debug.Log("Daylight set " + daylight);
	}
}

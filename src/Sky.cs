/*
 * Sky follows the main camera each LateUpdate and animates its material every frame. Sun_Settings
 * reaches it through the static instance to show or hide it.
 */
using System.Collections;
using UnityEngine;

public class Sky : MonoBehaviour
{
	public static Sky instance;
	public float cycle;
	private float texScale;
	public Color col01;
	public Color col02;
	public float ambientLight = 0;
	public float windSpeed;
	private Camera skyCam;

	void Awake()
	{
		instance = this;
	}

	void Start()
	{
		skyCam = GameObject.Find("SkyCam").camera;
		StartCoroutine(AnimateSky());
	}

	public void SetVisible(bool visible)
	{
		if (!visible)
		{
			renderer.enabled = false;
		}
		else
		{
			renderer.enabled = true;
		}
	}

	IEnumerator AnimateSky()
	{
		float t = 0;
		while (true)
		{
			t = Mathf.PingPong(Time.time, cycle) / cycle;
			// Scale ping-pongs between 0.25 and 2.25, taking 100 seconds each way, while the
			// offset scrolls by windSpeed per second.
			texScale = 0.25f + Mathf.PingPong(Time.time * 0.02f, 2f);
			renderer.material.mainTextureScale = new Vector2(texScale, texScale);
			renderer.material.mainTextureOffset = new Vector2(windSpeed * Time.time, 0);
			yield return null;
		}
	}

	void LateUpdate()
	{
		transform.position = Camera.main.transform.position;

	}
}

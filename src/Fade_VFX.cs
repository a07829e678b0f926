/*
 * Draws a full-screen texture tinted black, whose opacity is the static alpha. That alpha is
 * shared with the static fade coroutines, which other components also start. At start it fades in
 * from black over three seconds, raising the volume.
 */
using UnityEngine;
using System.Collections;

public class Fade_VFX : MonoBehaviour
{
	//UI fade to black
	private Color fadeCol = Color.black;
	public Texture2D fillTexture;
	public static float alpha;

	void Start()
	{
		StartCoroutine( FadeFromBlack(3, true) );
	}
	
	//fades to black
	public static IEnumerator FadeToBlack (float timer, bool fadeVol)
    {
        alpha = 0;
		float t = 0;

		while (t < 1)
		{
			// t grows by deltaTime / timer, so with timer 2 it reaches 1 after about two seconds;
			// Mathf.Lerp keeps alpha within 0 to 1.
			t += Time.deltaTime * (1/timer);
			alpha = Mathf.Lerp(0, 1, t);
			
			if (fadeVol)
			{
				AudioListener.volume = 1 - alpha;
			}
			
			yield return null;
		}
    }
	
	//fades from black
	public static IEnumerator FadeFromBlack (float timer, bool fadeVol)
    {
        alpha = 1;
		float t = 0;

		while (t < 1)
		{
			t += Time.deltaTime * (1/timer);
			alpha = Mathf.Lerp(1, 0, t);
			
			if (fadeVol)
			{
				AudioListener.volume = 0 + t;
			}
			
			yield return null;
		}
    }

	void OnGUI()
    {
		//UI draw calls
        fadeCol.a = alpha;
        GUI.color = fadeCol;

        if (alpha > 0.0f)
        {
            GUI.DrawTexture( new Rect( 0, 0, Screen.width, Screen.height ), fillTexture, ScaleMode.StretchToFill );
		}
    }
}

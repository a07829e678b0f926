/*
 * Waits for any key, fades to black over two seconds, then loads the next scene in build order.
 */
using System.Collections;
using UnityEngine;

public class Start_Menu : MonoBehaviour
{
	// Use this for initialization
	void Start()
	{
		StartCoroutine(WaitForKey());
	}

	IEnumerator WaitForKey()
	{
		while (!Input.anyKey)
			yield return null;
		StartCoroutine(Fade_VFX.FadeToBlack(2f, false));
		yield return new WaitForSeconds(2);
		Application.LoadLevel(Application.loadedLevel + 1);

	}
}

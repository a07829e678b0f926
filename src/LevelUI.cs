/*
 * Draws a Paused label at the top left while LevelManager is paused.
 */
using UnityEngine;

public class LevelUI : MonoBehaviour
{
	protected void OnGUI()
	{
		if (!LevelManager.Instance.IsPaused())
		{
			return;
		}
		
		GUI.TextField(new Rect(0, 0, 80, 20), "Paused");
	}
}

/*
 * Holds the checkpoint and daylight state that LevelManager loads from and saves to PlayerPrefs.
 */
using UnityEngine;

public class LevelData
{
	public bool HasCheckpoint;
	public int CheckpointInstanceID;
	public Vector3 CheckpointPlayerPos = Vector3.zero;
	public Vector3 CheckPointPlayerForward = Vector3.zero;
	public bool IsDaylight = true;
}

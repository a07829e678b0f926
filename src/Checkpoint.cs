/*
 * Marks a spawn point that writes itself into LevelManager.Data and saves when the player enters
 * its trigger. A checkpoint whose instance ID matches the saved one will not save on load. One
 * flagged StartHere moves the player to its spawn and turns the sun on or off.
 */
using UnityEngine;

public class Checkpoint : MonoBehaviour
{
	#region properties
	
	public Transform SpawnTransform;
		
	public bool StartHere;

	public bool daylight;
	
	protected bool mCanSave = true;
	
	#endregion
	#region enum
	#endregion
	#region accessors	
	#endregion
	#region virtual functions
	
	protected void Awake()
	{
		// With no separate spawn transform, the checkpoint's own position and facing are used.
		if(SpawnTransform == null)
		{
			SpawnTransform = transform;
		}
	}
	
	protected void Start()
	{
		LevelData data = LevelManager.Data;
		if( data.HasCheckpoint && data.CheckpointInstanceID == gameObject.GetInstanceID() )
		{
			mCanSave = false;
		}
		
		if( StartHere )
		{
			Player.Instance.transform.position = SpawnTransform.position;
			Player.Instance.transform.forward = SpawnTransform.forward;

			if(daylight == false)
			{
				Sun_Settings.Instance.SunOff();
			}
			else
			{
				Sun_Settings.Instance.SunOn();
			}
		}
	}
	
	void OnDrawGizmos()
	{
		if( SpawnTransform )
		{
			Gizmos.color = Color.green;
			Gizmos.DrawSphere(SpawnTransform.position, 0.1f);
		}
	}
	
	void OnTriggerEnter(Collider other)
	{
		if( other == Player.Instance.collider && mCanSave )
		{
			Debug.Log("Checkpoint entered - " + gameObject.name + " " + gameObject.GetInstanceID());
			
			LevelData levelData = LevelManager.Data;
			
			levelData.HasCheckpoint = true;
			levelData.CheckpointInstanceID = gameObject.GetInstanceID();
			
			levelData.CheckpointPlayerPos = SpawnTransform.position;
			levelData.CheckPointPlayerForward = SpawnTransform.forward;

			// Records whether the sun was on when the checkpoint was reached.
			if(Sun_Settings.sunEnabled)
			{
				levelData.IsDaylight = true;
			}
			else if(Sun_Settings.sunEnabled == false)
			{
				levelData.IsDaylight = false;
			}
			
			LevelManager.Instance.Save();
			// Cleared after one save, so re-entering the trigger does not save again.
			mCanSave = false;
		}
	}
	
	#endregion
	#region unity functions	
	#endregion
}

/*
 * Follows the collider the player stands on by copying its pose after each update, and estimates
 * the ground's motion from how the player position maps into the old and new collider frames.
 * Player.Update calls UpdatePosition once per frame after base.Update.
 */
using UnityEngine;
 
public class PlayerGroundHelper : MonoBehaviour
{
    protected	int 		mInstanceID;
	protected	Vector3		mPrevVelocity		= Vector3.zero;
	protected	Vector3 	mVelocity			= Vector3.zero;
	protected	Vector3 	mVelChange			= Vector3.zero;

	public	Vector3 Velocity
	{
		get {return (mVelocity);}
	}
	
	public	Vector3 VelChange
	{
		get {return (mVelChange);}
	}
	
	protected void Awake()
	{
		// Detached from its parent so that only UpdatePosition moves it.
		transform.parent = null;
	}

	protected void OnDrawGizmos()
	{
		if(Application.isPlaying == false)	return;
		
		Vector3 pos = Player.Instance.transform.position;
		
		Gizmos.color = Color.magenta;
		Gizmos.DrawSphere(pos, 0.1f);
		
		Gizmos.DrawLine(pos, pos + mVelocity * 100);
	}

	public void UpdatePosition(Collider collider, Vector3 position)
	{
		// NULL check
		if(collider == null)
		{
			// Clearing the id makes the next ground collider count as new, so stale velocity is
			// not carried over.
			mInstanceID = 0;
			return;
		}

		if(mInstanceID == collider.transform.GetInstanceID())
		{
			// The helper still holds the previous frame's pose, so the player position is compared
			// between the old local frame and the collider's current frame. The difference is then
			// scaled by 10.
			Vector3 newPos = transform.InverseTransformPoint(position);
			Vector3 oldPos = collider.transform.InverseTransformPoint(position);
		
			mVelocity = (newPos - oldPos) * 10f;
			mVelChange = mVelocity - mPrevVelocity;		
			mPrevVelocity = mVelocity;
			
			Debug.Log(mVelChange.x);
		}
		else
		{
			// A new ground starts from zero velocity, so switching surfaces produces no false jump
			// in VelChange.
			mInstanceID = collider.transform.GetInstanceID();
			
			mVelocity = Vector3.zero;
			mPrevVelocity = Vector3.zero;
			mVelChange = Vector3.zero;
		}

		// Update position	
		transform.position = collider.transform.position;
		transform.rotation = collider.transform.rotation;
	}
} 

/*
 * Each physics step compares the rigidbody's position with the previous step's position. When the
 * move exceeds MinDistance, it sweeps the body from where it is now along that direction for the
 * same length, and zeroes velocity on a hit. Gizmos show the last hit point and the last step.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class RigidBodySolver : MonoBehaviour
{
	public float MinDistance = 0.2f;
	
	// Sweep第一碰撞
	protected RaycastHit mSweepRayHit = new RaycastHit();
	protected Vector3 mPrevPosition = Vector3.zero;

	Vector3 posFrom;
	Vector3 posTo;
	
	protected void Awake()
	{
		mPrevPosition = rigidbody.position;
	}
	
	protected void FixedUpdate()
	{
		posFrom = mPrevPosition;
		posTo = rigidbody.position;

		// 线性动量 Linear Momentum

		Vector3 wDiff = rigidbody.position - mPrevPosition;
		float wDiffDist = wDiff.magnitude;
		if( wDiffDist > MinDistance )
		{
			Vector3 wDir = wDiff.normalized;			
			// 碰撞检测
			if( rigidbody.SweepTest( wDir , out mSweepRayHit , wDiffDist ) )
			{
				rigidbody.velocity = Vector3.zero;
			}
		}
		// This is refreshed every step, so each comparison covers a single step only.
		mPrevPosition = rigidbody.position;
		
	}

	protected void OnDrawGizmos()
	{
		if( !Application.isPlaying )
			return;

		Gizmos.color = Color.yellow;

		Gizmos.DrawWireSphere(mSweepRayHit.point, 0.02f);

		Gizmos.DrawLine(posFrom, posTo);
	}
}

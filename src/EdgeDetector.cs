/*
 * Each frame, probes the ground ahead of the object with a row of downward rays to find where a
 * surface ends. It keeps the last edge point found and its normal, and OnDrawGizmos shows the
 * probes.
 */
using UnityEngine;

public class EdgeDetector : MonoBehaviour
{
	protected const int RAY_COUNT = 20;
	
	protected const float DOWN_LENGTH = 4;
	protected const float FORWARD_LENGTH = 4;

	protected const float GAP = 0.2f;

	protected bool mFoundLastDown;
	protected int mDownCount;
	
	protected Vector3[] mHitDown = new Vector3[RAY_COUNT];
	protected Vector3[] mHitForward = new Vector3[RAY_COUNT];
	
	protected RaycastHit mRayHit = new RaycastHit();
	
	protected Vector3 mStartCastDown = Vector3.zero;
	protected Vector3 mStartCastForward = Vector3.zero;
	
	protected Vector3 mEdgeDown = Vector3.zero;
	protected Vector3 mEdgeDownNormal = Vector3.zero;
	
	protected void Update()
	{
		int layerMask = Actor.LAYER_DEFAULT | Actor.LAYER_SOLID;
		
		mFoundLastDown = false;
		mDownCount = 0;
		
		mStartCastForward = transform.position + Vector3.down * DOWN_LENGTH * 0.5f;
		
		// The row starts 4 units ahead of the object and 2 above it, and each ray reaches 4 down
		// to 2 below it. Ray i sits 4 - 0.2i ahead, so the 20 rays run from 4 to 0.2.
		mStartCastDown = mStartCastForward + transform.forward * FORWARD_LENGTH;
		mStartCastDown.y += DOWN_LENGTH;
		
		Vector3 castPos = mStartCastDown;
		
		Vector3 edge = Vector3.zero;
		Vector3 normal = Vector3.zero;
		
		for(int i = 0; i < RAY_COUNT; i++)
		{
			if(Physics.Raycast(castPos, Vector3.down, out mRayHit, DOWN_LENGTH, layerMask))
			{
				mHitDown[i] = mRayHit.point;
				
				edge = mRayHit.point;
				normal = mRayHit.normal;
			}
			else
			{
				mHitDown[i] = castPos + Vector3.down * DOWN_LENGTH;
				
				// A miss before any hit is not an edge (only a hit sets the normal). A miss after a
				// hit ends the scan, and the edge is the most recent hit before it.
				if(normal != Vector3.zero)
				{
					mFoundLastDown = true;
					break;
				}
			}
			
			castPos -= transform.forward * GAP;
			
			// A ray that ends the scan is not counted, so the gizmo draws only the rays before it.
			mDownCount++;
		}
		
		// If no miss follows a hit, the previous edge and normal are kept.
		if(mFoundLastDown)
		{
			mEdgeDown = edge;
			mEdgeDownNormal = normal;
		}
	}
	
	protected void OnDrawGizmos()
	{
		Gizmos.color = Color.red;
		Vector3 prev = mStartCastDown;
		
		for(int i = 0; i < mDownCount; i++)
		{
			Gizmos.DrawLine(prev, mHitDown[i]);
			
			prev -= transform.forward * GAP;
		}
		
		if(mFoundLastDown)
		{
			Gizmos.color = Color.cyan;
			Gizmos.DrawWireSphere(mEdgeDown, 0.05f);
		}
	}
}

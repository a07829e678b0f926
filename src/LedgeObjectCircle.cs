/*
 * Builds SideCount edges of a regular polygon of Radius around the object's world position, at the
 * top of its collider's bounds. It rebuilds when Radius or SideCount change, and reallocates the
 * array when its length no longer matches SideCount.
 */
using UnityEngine;

public class LedgeObjectCircle : LedgeObject
{
	public float Radius = 1f;
	public int   SideCount = 8;

	protected float mLastRadius = 0f;
	protected int	mLastSideCount = 0;

	// Overridings
	protected override void CheckForCreation()
	{
		base.CheckForCreation();

		if (mLastRadius != Radius ||
		    mLastSideCount != SideCount)
		{
			mLastRadius = Radius;
			mLastSideCount = SideCount;
			mUpdateEdgeInfos = true;
		}
	}

	// Overridings
	protected override void CreateEdgeInfos()
	{
		if (collider == null)
		{
			return;
		}

		if (mEdgeInfos != null)
		{
			if (mEdgeInfos.Length != SideCount)
			{
				mEdgeInfos = null;
			}
		}

		if (mEdgeInfos == null)
		{
			mEdgeInfos = new EdgeInfo[SideCount];
		}

		float deltaAngle = (360f / SideCount) * Mathf.Deg2Rad;
		float currAngle  = 0f;

		Vector3 from = Vector3.zero;
		Vector3 to;
		int     startIndex = 0;
		// SideCount + 1 points close the loop. With 8 sides the step is 45 degrees, and points 0
		// to 8 give edges 0 to 7, the last ending back at 360 degrees.
		for (int i = 0; i < SideCount + 1; ++i)
		{
			to.x = transform.position.x + (float)System.Math.Cos(currAngle) * Radius;
			to.y = collider.bounds.max.y;
			to.z = transform.position.z + (float)System.Math.Sin(currAngle) * Radius;
			currAngle += deltaAngle;

			if (i > 0)
			{
				CreateEdgeInfo(startIndex, from, to);
				++startIndex;
			}

			from = to;
		}
	}
}

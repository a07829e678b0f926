/*
 * Describes a ledge as an array of EdgeInfo entries and keeps that array in step with the object's
 * transform, both in the editor and in play mode. Each Update, CheckForCreation compares the
 * current pose with cached copies and raises mUpdateEdgeInfos; subclasses also compare their own
 * settings there. When the flag is set, Update calls the virtual CreateEdgeInfos, which subclasses
 * implement by calling CreateEdgeInfo once per edge. In play mode a child sphere trigger carrying
 * a LedgeTrigger is then placed around the foot points. Callers use FindNearestEdgeInfo and the
 * ComputeActionTransform methods to place mActionTransform on a foot segment.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LedgeObject : MonoBehaviour
{
	/// <summary>
	/// The downward probe length is this value plus 0.1, which is 2.26 units. Because this is a
	/// public static field, changing it affects every ledge.
	/// </summary>
	public static float HEIGHT_OFFSET = 1f + 1.16f;

	/// <summary>
	/// Holds two ground points found below the ends of an edge. This foot segment, not the rim
	/// From/To, is what the nearest-edge search and FindPosOnEdge use.
	/// </summary>
	public class FootInfo
	{
		public Vector3 From = Vector3.zero;
		public Vector3 To = Vector3.zero;
	}

	/// <summary>
	/// Valid is only set when the probe cast passes and CanCheck is true. TransformDir is the
	/// horizontal direction opposite the side offset used by the probes.
	/// </summary>
	public class EdgeInfo
	{
		public bool 	Valid;
		public bool 	CanCheck = true;
		public Vector3 	From = Vector3.zero;
		public Vector3 	To = Vector3.zero;
		public Vector3 	TransformDir = Vector3.zero;
		public MultiRay	RayFoot = new MultiRay(5);
		public FootInfo	FootInfo = new FootInfo();
	}

	public EdgeInfo[] EdgeInfos
	{
		get {return mEdgeInfos;}
	}

	public ActionTransform ActionTransform
	{
		get {return mActionTransform;}
	}

	protected bool					mUpdateEdgeInfos;
	/// <summary>
	/// Subclasses allocate this array. Entries stay null until CreateEdgeInfo fills them, which is
	/// why every reader checks each entry.
	/// </summary>
	public EdgeInfo[] 				mEdgeInfos;

	public bool HangOnly = false;
	public bool DrawRayHitChecks = false;

	/// <summary>
	/// Created once by CreateLedgeTrigger; later rebuilds only move it.
	/// </summary>
	protected SphereCollider		mTrigger;
	protected Vector3				mLastPosition = Vector3.zero;
	protected Quaternion			mLastRot = Quaternion.identity;

	protected ActionTransform		mActionTransform = new ActionTransform();

	// abstractable from Start()
	protected virtual void Start()
	{
		mActionTransform.CopyFromTransform(transform);

		//destroy old generated trigger
		LedgeTrigger[] triggers = gameObject.GetComponentsInChildren<LedgeTrigger>();
		// Removes any LedgeTrigger children already present, so the trigger built by
		// CreateLedgeTrigger is the only one. mTrigger is still null at this point, so without
		// this step a second trigger would be added.
		foreach (LedgeTrigger trigger in triggers)
		{
			Destroy(trigger.gameObject);
		}

		// Start only raises the flag; the edges and the trigger are built by the next Update.
		CheckForCreation();
	}

	protected virtual void Update()
	{
		CheckForCreation();

		// Edges are rebuilt at most once per frame, and only after a detected change.
		if (mUpdateEdgeInfos == true)
		{
			mUpdateEdgeInfos = false;
			CreateEdgeInfos();

			// In edit mode only the edge data and gizmos are refreshed; no trigger object is
			// created.
			if (Application.isPlaying == true)
			{
				CreateLedgeTrigger();
			}
		}
	}

	// abstractable from OnDrawGizmos()
	protected virtual void OnDrawGizmos()
	{
		// Valid edges are drawn in yellow together with their foot segment. A half-unit
		// TransformDir marker is drawn in cyan from the segment's midpoint. Afterwards the axes of
		// mActionTransform are drawn a quarter unit long in red, green and blue.
		if (mEdgeInfos != null)
		{
			for (int i = 0; i < mEdgeInfos.Length; ++i)
			{
				if (mEdgeInfos[i] != null)
				{
					//debug drawing foot ray
					if (DrawRayHitChecks == true)
					{
						mEdgeInfos[i].RayFoot.DrawGizmos();
					}

					if (mEdgeInfos[i].Valid == true)
					{
						Gizmos.color = Color.yellow;
						Gizmos.DrawLine(mEdgeInfos[i].From, mEdgeInfos[i].To);
						if (mEdgeInfos[i].FootInfo != null)
						{
							Gizmos.DrawSphere(mEdgeInfos[i].FootInfo.From, 0.05f);
							Gizmos.DrawSphere(mEdgeInfos[i].FootInfo.To, 0.05f);
							Gizmos.DrawLine(mEdgeInfos[i].FootInfo.From, mEdgeInfos[i].FootInfo.To);

							Gizmos.color = Color.cyan;
							Vector3 point = mEdgeInfos[i].FootInfo.From + (mEdgeInfos[i].FootInfo.To - mEdgeInfos[i].FootInfo.From) * 0.5f;
							Gizmos.DrawLine(point, point + mEdgeInfos[i].TransformDir * 0.5f);
						}
					}
				}
			}
		}

		Vector3 position = mActionTransform.Position;

		Gizmos.color = Color.red;
		Gizmos.DrawLine(position, position + mActionTransform.Right * 0.25f);

		Gizmos.color = Color.green;
		Gizmos.DrawLine(position, position + mActionTransform.Up * 0.25f);

		Gizmos.color = Color.blue;
		Gizmos.DrawLine(position, position + mActionTransform.Forward * 0.25f);
	}

	// virtual
	protected virtual void CheckForCreation()
	{
		// The cached pose starts at the origin with identity rotation, so an object placed exactly
		// there is not flagged by this check alone.
		if (mLastPosition != transform.position ||
		    mLastRot	  != transform.rotation)
		{
			mLastPosition = transform.position;
			mLastRot = transform.rotation;
			mUpdateEdgeInfos = true;
		}
	}

	// virtual
	protected virtual void CreateEdgeInfos()
	{
	}

	// others
	protected void CreateEdgeInfo(int index,
	                              Vector3 from,
	                              Vector3 to,
	                              bool canCheck = true)
	{
		// index must lie inside mEdgeInfos, which the caller must already have allocated. An
		// existing entry is reused and overwritten.
		int n = index;
		if (mEdgeInfos[n] == null)
		{
			mEdgeInfos[n] = new EdgeInfo();
		}

		// Valid is recomputed from scratch on every rebuild.
		mEdgeInfos[n].Valid = false;

		// side is horizontal and perpendicular to the edge. For an edge running along +X,
		// Cross(up, +X) gives -Z.
		Vector3 dIn  = (to - from).normalized;
		Vector3 side = Vector3.Cross(Vector3.up, dIn);

		// Both ends are pulled 0.1 inward along the edge, so a 2-unit edge keeps 1.8 units between
		// From and To.
		from += dIn * 0.1f;
		to   -= dIn * 0.1f;

		// RayFoot is configured through successive SetStep calls and cast once at the end. This
		// first step starts 0.1 above the rim and 0.1 back against side, and runs 0.35 along side.
		mEdgeInfos[n].RayFoot.SetStep(
			from + Vector3.up * 0.1f - side * 0.1f,
			side,
			0.35f);

		// find out from position
		Vector3 pointOnRayFrom = from + Vector3.up * 0.1f + side * 0.1f;
		// The downward probe starts 0.1 above the rim and 0.1 out along side, and reaches
		// HEIGHT_OFFSET + 0.1 down. The returned point is taken as the foot.
		Vector3 hitPointFrom = mEdgeInfos[n].RayFoot.SetStep(
			pointOnRayFrom,
			Vector3.down,
			HEIGHT_OFFSET + 0.1f);
		// The foot is moved 0.1 back against side and 0.1 along -dIn, undoing the earlier 0.1
		// shortening along the edge.
		hitPointFrom = hitPointFrom - side * 0.1f - dIn * 0.1f;


		// find out to position
		mEdgeInfos[n].RayFoot.SetStep(
			to   + Vector3.up * 0.1f - side * 0.1f,
			side,
			0.35f);

		Vector3 pointOnRayTo   = to   + Vector3.up * 0.1f + side * 0.1f;
		Vector3 hitPointTo = mEdgeInfos[n].RayFoot.SetStep(
			pointOnRayTo,
			Vector3.down,
			HEIGHT_OFFSET + 0.1f);
		// Same correction for the far end, this time using +dIn so it also returns toward the
		// edge's original end.
		hitPointTo = hitPointTo - side * 0.1f + dIn * 0.1f;

		// The last step joins the two probe start points along the edge.
		Vector3 dFromTo = (pointOnRayTo - pointOnRayFrom);
		mEdgeInfos[n].RayFoot.SetStep(
			pointOnRayFrom, 
			dFromTo.normalized, 
			dFromTo.magnitude); 

		int layerMask = Actor.LAYER_DEFAULT | Actor.LAYER_SOLID;
		// Valid requires both a false result from the cast over the default and solid layers and a
		// true canCheck. A disabled edge still gets its foot points and direction.
		if (mEdgeInfos[n].RayFoot.Cast(layerMask) == false &&
		    canCheck == true)
		{
			mEdgeInfos[n].Valid = true;
		}

		if (mEdgeInfos[n].FootInfo == null)
		{
			mEdgeInfos[n].FootInfo = new FootInfo();
		}

		mEdgeInfos[n].FootInfo.From = hitPointFrom;
		mEdgeInfos[n].FootInfo.To 	= hitPointTo;
		// TransformDir is the opposite of side; it becomes the forward vector later passed to
		// SetFromForwardUp.
		mEdgeInfos[n].TransformDir  = -side;

		mEdgeInfos[n].From = from;
		mEdgeInfos[n].To   = to;
		mEdgeInfos[n].CanCheck = canCheck;
	}

	protected void CreateLedgeTrigger()
	{
		// Nothing is built until a subclass has allocated mEdgeInfos.
		if (mEdgeInfos == null)
		{
			return;
		}

		//Find max and min foot pos for generating trigger
		Vector3 minPos = new Vector3(float.PositiveInfinity, 
		                             float.PositiveInfinity,
		                             float.PositiveInfinity);

		Vector3 maxPos = new Vector3(float.NegativeInfinity, 
		                             float.NegativeInfinity,
		                             float.NegativeInfinity);

		Vector3 ledgeFootPos;
		// minPos takes only FootInfo.From values and maxPos takes only FootInfo.To values.
		for (int i = 0; i < mEdgeInfos.Length; ++i)
		{
			if (mEdgeInfos[i] != null &&
			    mEdgeInfos[i].FootInfo != null)
			{
				ledgeFootPos = mEdgeInfos[i].FootInfo.From;

				if (ledgeFootPos.x < minPos.x)
				{
					minPos.x = ledgeFootPos.x;
				}
				if (ledgeFootPos.y < minPos.y)
				{
					minPos.y = ledgeFootPos.y;
				}
				if (ledgeFootPos.z < minPos.z)
				{
					minPos.z = ledgeFootPos.z;
				}

				ledgeFootPos = mEdgeInfos[i].FootInfo.To;

				if (ledgeFootPos.x > maxPos.x)
				{
					maxPos.x = ledgeFootPos.x;
				}
				if (ledgeFootPos.y > maxPos.y)
				{
					maxPos.y = ledgeFootPos.y;
				}
				if (ledgeFootPos.z > maxPos.z)
				{
					maxPos.z = ledgeFootPos.z;
				}
			}
		}

		Vector3 mid = minPos + (maxPos - minPos) * 0.5f;

		//Find max distance from mid position
		float maxDistance = float.NegativeInfinity;
		float distance;
		for (int i = 0; i < mEdgeInfos.Length; ++i)
		{
			if (mEdgeInfos[i] != null &&
				mEdgeInfos[i].FootInfo != null)
			{
				ledgeFootPos = mEdgeInfos[i].FootInfo.From;
				distance = (ledgeFootPos - mid).magnitude;
				if (distance > maxDistance)
				{
					maxDistance = distance;
				}

				ledgeFootPos = mEdgeInfos[i].FootInfo.To;
				distance = (ledgeFootPos - mid).magnitude;
				if (distance > maxDistance)
				{
					maxDistance = distance;
				}
			}
		}

		// The radius is the largest distance from mid to any foot point, plus 2. For example, feet
		// at (0,0,0) and (4,0,0) give mid (2,0,0), a distance of 2 and a radius of 4.
		float triggerRadius = maxDistance + 2;

		// The child is parented to this object so that LedgeTrigger.Start finds this LedgeObject
		// on its parent. The radius is set only here, so later rebuilds move the trigger but do
		// not resize it.
		if (mTrigger == null)
		{
			GameObject go = new GameObject("LedgeTrigger");
			mTrigger = go.AddComponent<SphereCollider>();
			go.AddComponent<LedgeTrigger>();
			mTrigger.transform.parent = transform;
			mTrigger.isTrigger = true;
			mTrigger.radius = triggerRadius;
		}

		if (mTrigger != null)
		{
			mid = minPos + (maxPos - minPos) * 0.5f;
			mTrigger.transform.position = mid;
		}
	}

	//compute interpolated position and get the new orientation vectors
	public bool ComputeActionTransformOnEdge(int edgeIndex,
	                                         Vector3 position)
	{
		// edgeIndex must address a non-null entry of an allocated array; unlike GetEdgeInfo, there
		// is no range check here.
		EdgeInfo edgeInfo = mEdgeInfos[edgeIndex];
		if (edgeInfo.FootInfo == null)
		{
			Debug.Log("Can't find foot infro from index!");
			return false;
		}

		// The transform is set whether or not the edge is Valid; the return value tells the caller
		// whether it may be used.
		Vector3 closestPoint = FindPosOnEdge(edgeInfo, position);
		//Action transform
		mActionTransform.SetFromForwardUp(
			closestPoint,
			edgeInfo.TransformDir, 
			Vector3.up);

		//Return valid or not
		return edgeInfo.Valid;
	}

	//compute transform with all edge check
	public bool ComputeActionTransformOnAll(LedgeTrigger trigger,
	                                        Vector3 position,
	                                        out int foundEdgeIndex)
	{
		// trigger is only checked for null; the edge search still covers every edge.
		foundEdgeIndex = -1;

		if (trigger == null)
		{
			Debug.Log("Can't find current ledge trigger!");
			return false;
		}

		EdgeInfo edgeInfo = FindNearestEdgeInfo(position, out foundEdgeIndex);
		if (edgeInfo == null)
		{
			Debug.Log("Can't find nearest edge info!");
			return false;
		}

		return ComputeActionTransformOnEdge(foundEdgeIndex, position);
	}

	public bool ComputeActionTransformOnAll(LedgeTrigger trigger,
	                                        Vector3 position)
	{
		int foundEdgeIndex;
		return ComputeActionTransformOnAll(trigger, position, out foundEdgeIndex);
	}

	public EdgeInfo FindNearestEdgeInfo(Vector3 position, out int index, out Vector3 closest)
	{
		closest = Vector3.zero;
		index = -1;
		if (mEdgeInfos == null)
		{
			return null;
		}

		//find current edge info
		float shortestDistance = float.PositiveInfinity;
		float distance;
		Vector3 closestPoint;
		int foundEdgeIndex = -1;
		// Distances are compared squared. The strict comparison keeps the lower index on ties, and
		// closest stays zero when no entry has a FootInfo.
		for (int i = 0; i < mEdgeInfos.Length; ++i)
		{
			if (mEdgeInfos[i] != null &&
				mEdgeInfos[i].FootInfo != null)
			{
				Vector3 currFrom = mEdgeInfos[i].FootInfo.From;
				Vector3 currTo   = mEdgeInfos[i].FootInfo.To;
				closestPoint = Utils.ClosestPointOnLine(currFrom, currTo, position);

				distance = (closestPoint - position).sqrMagnitude;
				if (distance < shortestDistance)
				{
					shortestDistance = distance;
					foundEdgeIndex = i;
					closest = closestPoint;
				}
			}
		}

		if (foundEdgeIndex == -1)
		{
			return null;
		}

		index = foundEdgeIndex;
		return mEdgeInfos[foundEdgeIndex];
	}

	public EdgeInfo FindNearestEdgeInfo(Vector3 position, out int index)
	{
		Vector3 closest;
		return FindNearestEdgeInfo(position, out index, out closest);
	}

	public EdgeInfo FindNearestEdgeInfo(Vector3 position, out Vector3 closest)
	{
		int index;
		return FindNearestEdgeInfo(position, out index, out closest);
	}

	/// <summary>
	/// Returns null with a log for a missing array or an out-of-range index. An in-range index can
	/// still return a null entry.
	/// </summary>
	public EdgeInfo GetEdgeInfo(int index)
	{
		if (mEdgeInfos == null || 
		    (mEdgeInfos != null && index < 0) ||
		    (mEdgeInfos != null && index >= mEdgeInfos.Length))
		{
			Debug.Log("Can't find edge info with index " + index + "!");
			return null;
		}

		return mEdgeInfos[index];
	}

	/// <summary>
	/// Segments of at least 1 unit are trimmed by 0.5 at each end before Utils.ClosestPointOnLine,
	/// so a 3-unit segment leaves a 2-unit span. Shorter segments always give the midpoint.
	/// edgeInfo.FootInfo must not be null.
	/// </summary>
	public Vector3 FindPosOnEdge(EdgeInfo edgeInfo, Vector3 position)
	{
		Vector3 from = edgeInfo.FootInfo.From;
		Vector3 to   = edgeInfo.FootInfo.To;
		
		Vector3 fromTo = to - from;
		Vector3 direction  = fromTo.normalized;

		Vector3 resultPos;
		if (fromTo.magnitude >= 1.0f)
		{
			from += direction * 0.5f;
			to   -= direction * 0.5f;
			resultPos = Utils.ClosestPointOnLine(from, to, position);
		}
		else
		{
			resultPos = from + fromTo * 0.5f;
		}
		return resultPos;
	}
}

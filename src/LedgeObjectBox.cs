/*
 * Builds four ledge edges along the top rim of the object's box or mesh collider. It rebuilds them
 * when the pose changes and also when any of the four Check flags is toggled. The collider's size
 * and centre are read once, either from BoxCollider.size and center or from the mesh's local
 * bounds. Each corner is placed in local space around that centre, and TransformPoint then moves
 * it to world space. Each Check flag is passed as canCheck, so it only decides the edge's Valid
 * state.
 */
using UnityEngine;

public class LedgeObjectBox : LedgeObject
{
	protected Vector3		mColliderSize = Vector3.zero;
	protected Vector3		mColliderCenter = Vector3.zero;
	protected MeshCollider	mMeshCollider;
	protected BoxCollider	mBoxCollider;

	public bool 	CheckRight	= true;
	public bool 	CheckForward= true;
	public bool 	CheckLeft	= true;
	public bool 	CheckBack	= true;

	/// <summary>
	/// These start equal to the public defaults, so only a later toggle raises the rebuild flag,
	/// not the initial values.
	/// </summary>
	protected bool  mLastCheckRight 	= true;
	protected bool  mLastCheckForward	= true;
	protected bool  mLastCheckLeft		= true;
	protected bool  mLastCheckBack		= true;

	//Overridings
	protected override void CheckForCreation()
	{
		base.CheckForCreation();

		if (mLastCheckRight   != CheckRight   ||
		    mLastCheckForward != CheckForward ||
		    mLastCheckLeft    != CheckLeft    ||
		    mLastCheckBack    != CheckBack)
		{
			mLastCheckRight   = CheckRight;
			mLastCheckForward = CheckForward;
			mLastCheckLeft    = CheckLeft;
			mLastCheckBack    = CheckBack;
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

		if (mEdgeInfos == null)
		{
			// Allocated once with four slots, one per side.
			mEdgeInfos = new EdgeInfo[4];
		}

		// The cached collider references make this run only once. A collider that is neither type
		// leaves the size and centre at zero.
		if (collider is MeshCollider == true && 
		    mMeshCollider == null)
		{
			mMeshCollider = GetComponent<MeshCollider>();
			mColliderSize = mMeshCollider.sharedMesh.bounds.size;
			mColliderCenter = mMeshCollider.sharedMesh.bounds.center;
		}
		else if (collider is BoxCollider == true &&
		         mBoxCollider == null)
		{
			mBoxCollider = GetComponent<BoxCollider>();
			mColliderSize = mBoxCollider.size;
			mColliderCenter = mBoxCollider.center;
		}

		//Make edge index 0
		Vector3 from;
		// Edges run along the -Z side, then +X, +Z and -X. This order makes side in CreateEdgeInfo
		// point away from the box: edge 1 runs along +Z, and Cross(up, +Z) is +X.
		Vector3 to;

		//from -> local
		from.x = -mColliderSize.x * 0.5f;
		from.y = mColliderSize.y * 0.5f;
		from.z = -mColliderSize.z * 0.5f;

		//to   -> local
		to.x = mColliderSize.x * 0.5f;
		to.y = mColliderSize.y * 0.5f;
		to.z = -mColliderSize.z * 0.5f;

		//local -> world, around the collider's center
		from = transform.TransformPoint(from + mColliderCenter);
		to   = transform.TransformPoint(to + mColliderCenter);
		// In local space, CheckBack, CheckRight, CheckForward and CheckLeft gate the -Z, +X, +Z
		// and -X edges respectively.
		CreateEdgeInfo(0, from, to, CheckBack);

		//Make edge index 1
		from.x = mColliderSize.x * 0.5f;
		from.y = mColliderSize.y * 0.5f;
		from.z = -mColliderSize.z * 0.5f;

		to.x = mColliderSize.x * 0.5f;
		to.y = mColliderSize.y * 0.5f;
		to.z = mColliderSize.z * 0.5f;

		from = transform.TransformPoint(from + mColliderCenter);
		to   = transform.TransformPoint(to + mColliderCenter);
		CreateEdgeInfo(1, from, to, CheckRight);

		//Make edge index 2
		from.x = mColliderSize.x * 0.5f;
		from.y = mColliderSize.y * 0.5f;
		from.z =  mColliderSize.z * 0.5f;

		to.x = -mColliderSize.x * 0.5f;
		to.y = mColliderSize.y * 0.5f;
		to.z = mColliderSize.z * 0.5f;

		from = transform.TransformPoint(from + mColliderCenter);
		to   = transform.TransformPoint(to + mColliderCenter);
		CreateEdgeInfo(2, from, to, CheckForward);

		//Make edge index 3
		from.x = -mColliderSize.x * 0.5f;
		from.y = mColliderSize.y * 0.5f;
		from.z =  mColliderSize.z * 0.5f;

		to.x = -mColliderSize.x * 0.5f;
		to.y = mColliderSize.y * 0.5f;
		to.z = -mColliderSize.z * 0.5f;

		from = transform.TransformPoint(from + mColliderCenter);
		to   = transform.TransformPoint(to + mColliderCenter);
		CreateEdgeInfo(3, from, to, CheckLeft);
	}
}

/*
 * Builds a chain of ray and sphere casts in a fixed pool of steps and runs them in order. SetStep
 * and SetSphereStep fill the next free step from a given start, while AddStep and AddSphereStep
 * start where the previous step ends. Cast tests the filled steps against a layer mask and stops
 * at the first hit, which it records on that step. It then rewinds the index, so the next chain
 * overwrites the pool. DrawGizmos draws every pooled step, red if the last Cast hit and green
 * otherwise.
 */
using UnityEngine;

public class MultiRay
{
	public enum CastType
	{
		Ray,
		Sphere
	};
	
	public class RayStep
	{
		public CastType CastType;
		
		public Vector3 Position = Vector3.zero;
		public float Radius;
		public Vector3 Direction = Vector3.zero;
		public float Distance;
		
		public bool IsHit;
		public Collider HitCollider;
		public Vector3 HitPos = Vector3.zero;
		
		public RayStep()
		{
		}
		
		/// <summary>
		/// Reset clears only the geometry; Cast clears the hit fields.
		/// </summary>
		public void Reset()
		{
			Position = Vector3.zero;
			Direction = Vector3.zero;
			Distance = 0f;
			Radius = 0f;
		}
	}
	
	/// <summary>
	/// The constructor allocates this once, and its length caps how many steps one chain can hold.
	/// </summary>
	public RayStep[] mStep;
	public RayStep[] Step
	{
		get { return mStep; }
	}
	
	/// <summary>
	/// Number of steps filled since the last Cast, which is also the index of the next step to
	/// fill.
	/// </summary>
	protected int mStepIndex;
	protected bool mIsHit;
	protected RaycastHit mRaycastHit = new RaycastHit();
	
	public MultiRay(int length)
	{
		mStep = new RayStep[length];
		
		for (int ctr = 0; ctr < length; ctr++)
		{
			mStep[ctr] = new RayStep();
		}
	}
	
	public void DrawGizmos()
	{
		Color col;
		if (mIsHit)
		{
			col = Color.red;
		}
		else
		{
			col = Color.green;
		}
		
		for (int ctr = 0; ctr < mStep.Length; ctr++)
		{
			col.a = 0.5f;
			Gizmos.color = col;
			
			if (Step[ctr].CastType == CastType.Ray)
			{
				Gizmos.DrawLine(Step[ctr].Position, Step[ctr].Position + mStep[ctr].Direction * Step[ctr].Distance);
			}
			else if (Step[ctr].CastType == CastType.Sphere)
			{
				Gizmos.DrawWireSphere(Step[ctr].Position, Step[ctr].Radius);
				if (mStep[ctr].Distance > 0f)
				{
					Gizmos.DrawWireSphere(Step[ctr].Position + mStep[ctr].Direction * Step[ctr].Distance, Step[ctr].Radius);
					Gizmos.DrawLine(Step[ctr].Position, Step[ctr].Position + mStep[ctr].Direction * Step[ctr].Distance);
				}
			}
			
			if (mStep[ctr].IsHit)
			{
				col.a = 1f;
				Gizmos.color = col;
				Gizmos.DrawWireSphere(mStep[ctr].HitPos, 0.05f);
			}
		}
	}
	
	public Vector3 SetStep(Vector3 position, Vector3 direction, float distance)
	{
		Vector3 nextPos;
		if (mStepIndex < mStep.Length)
		{
			Step[mStepIndex].Reset();
			mStep[mStepIndex].CastType = CastType.Ray;
			mStep[mStepIndex].Position = position;
			mStep[mStepIndex].Direction = direction;
			mStep[mStepIndex].Distance = distance;
			// The returned end point lets callers chain steps by hand. For example, position
			// (0,1,0), direction (1,0,0) and distance 2 return (2,1,0).
			nextPos = position + direction * distance;
			
			mStepIndex++;
		}
		else
		{
			Debug.LogError("Not enough steps!");
			nextPos = position;
		}
		
		return nextPos;
	}
	
	public Vector3 AddStep(Vector3 direction, float distance)
	{
		// Needs at least one step already set and a free slot; otherwise it logs an error and
		// returns Vector3.zero without adding a step.
		if (mStepIndex > 0 && mStepIndex < mStep.Length)
		{
			int lastStep = mStepIndex - 1;
			return SetStep(mStep[lastStep].Position + mStep[lastStep].Direction * mStep[lastStep].Distance, direction, distance);
		}
		
		Debug.LogError("Cannot add step!");
		return Vector3.zero;
	}
	
	public void SetSphereStep(Vector3 position, float radius, Vector3 direction, float distance)
	{
		if (mStepIndex < mStep.Length)
		{
			Step[mStepIndex].Reset();
			mStep[mStepIndex].CastType = CastType.Sphere;
			mStep[mStepIndex].Position = position;
			mStep[mStepIndex].Radius = radius;
			mStep[mStepIndex].Direction = direction;
			mStep[mStepIndex].Distance = distance;
			mStepIndex++;
		}
		else
		{
			Debug.LogError("Not enough steps!");
		}
	}
	
	public void SetSphereStep(Vector3 position, float radius)
	{
		SetSphereStep(position, radius, Vector3.zero, 0f);
	}
	
	public void AddSphereStep(float radius, Vector3 direction, float distance)
	{
		if (mStepIndex > 0 && mStepIndex < mStep.Length)
		{
			int lastStep = mStepIndex - 1;
			// Starts at the end of the previous step, which for a sphere with zero distance is
			// that sphere's own centre.
			SetSphereStep(mStep[lastStep].Position + mStep[lastStep].Direction * mStep[lastStep].Distance, radius, direction, distance);
		}
		else
		{
			Debug.LogError("Cannot add step!");
		}
	}
	
	public void AddSphereStep(float radius)
	{
		AddSphereStep(radius, Vector3.zero, 0f);
	}
	
	public bool Cast(int layerMask)
	{
		mIsHit = false;
		// IsHit is cleared on the whole pool, not only the filled steps, so hits left from a
		// longer earlier chain stop showing in DrawGizmos.
		for (int ctr = 0; ctr < mStep.Length; ctr++)
		{
			mStep[ctr].IsHit = false;
		}
		
		for (int ctr = 0; ctr < mStepIndex; ctr++)
		{
			if (mStep[ctr].CastType == CastType.Ray)
			{
				if (Physics.Raycast(mStep[ctr].Position, mStep[ctr].Direction, out mRaycastHit, mStep[ctr].Distance, layerMask))
				{
					mStep[ctr].IsHit = true;
					mStep[ctr].HitPos = mRaycastHit.point;
					mStep[ctr].HitCollider = mRaycastHit.collider;
					mIsHit = true;
					break;
				}
			}
			else if (mStep[ctr].CastType == CastType.Sphere)
			{
				// A sphere step with no distance is drawn but never tested.
				if (mStep[ctr].Distance > 0f)
				{
					if (Physics.SphereCast(mStep[ctr].Position, mStep[ctr].Radius, mStep[ctr].Direction, out mRaycastHit, mStep[ctr].Distance, layerMask))
					{
						mStep[ctr].IsHit = true;
						mStep[ctr].HitPos = mRaycastHit.point;
						mStep[ctr].HitCollider = mRaycastHit.collider;
						mIsHit = true;
						break;
					}
				}
			}
		}
		
		// Because of this reset, each chain must be rebuilt before each Cast.
		mStepIndex = 0;
		return mIsHit;
	}
}

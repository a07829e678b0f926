/*
 * Push-pull object whose rigidbody rests at the heavy StaticMass and switches to ActionMass while
 * locked to the player. PlayerLockEnter attaches it to the player's rigidbody with a FixedJoint,
 * freezes tilting and ignores player collisions. PlayerLockExit undoes each of these changes and
 * then notifies the player. After an action press or when the body falls asleep, Update asks the
 * attached MovableTriggerGenerator to rebuild the grab triggers around the new position.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class MovableObject : ActionableObject
{
	public float 		StaticMass = 10000f;
	public float 		ActionMass =	   50f;

	public Transform	CurrentAnimTransform
	{
		get {return mCurrentAnimTransform;}
		set {mCurrentAnimTransform = value;}
	}

	protected RaycastHit		mRayHitGround = new RaycastHit();
	protected bool				mLockedToPlayer;
	protected bool				mCanCheckForExit;
	protected FixedJoint		mFixedJoint = null;

	protected Transform			mCurrentAnimTransform;
	protected MovableTriggerGenerator mMovableTriggerGenerator;

	protected bool				mPrevIsSleeping = false;
	protected SphereCollider	mSphereColl = null;
	protected bool 				mGenerateTriggers = false;

	// unity's event function
	protected void Start()
	{
		mMovableTriggerGenerator = GetComponent<MovableTriggerGenerator>();
		rigidbody.mass = StaticMass;
	}

	protected void Update()
	{
		// Starting the action goes through Player.OnMovableObjectTrigger. In every other case a
		// press calls PlayerLockExit, which returns at once when not locked, but trigger
		// regeneration is still scheduled.
		if (mLockedToPlayer == false && mIsActionEntered == true)
		{
			if (InputController.GetButtonDown(InputController.Button.Action) == true)
			{
				Player.Instance.OnMovableObjectTrigger(this, true);
			}
		}
		else
		{
			if (InputController.GetButtonDown(InputController.Button.Action) == true)
			{
				PlayerLockExit();
				mGenerateTriggers = true;
			}
		}

		// Only the transition from awake to asleep counts, so regeneration runs once per landing
		// rather than on every frame the body sleeps.
		bool sleeping = rigidbody.IsSleeping();
		if (sleeping == true && mPrevIsSleeping != sleeping)
		{
			//Make sure to generate new triggers when object is falling the ground
			mGenerateTriggers = true;
		}
		mPrevIsSleeping = sleeping;
		if (mGenerateTriggers == true)
		{
			mGenerateTriggers = false;
			if (mMovableTriggerGenerator)
			{
				mMovableTriggerGenerator.GenerateTriggers();
			}
		}
	}

	/// <summary>
	/// Unity removes a broken joint itself, so the reference is cleared first; PlayerLockExit then
	/// skips its own Destroy of the joint.
	/// </summary>
	protected void OnJointBreak(float breakForce)
	{
		Debug.Log("OnJointBreak");
		mFixedJoint = null;
		PlayerLockExit();
	}

	protected void OnDrawGizmos()
	{
		if (Application.isPlaying == false)
		{
			return;
		}

		if (mRayHitGround.collider)
		{
			Gizmos.color = Color.red;
			Gizmos.DrawLine(transform.position, mRayHitGround.point);
		}

		if (mFixedJoint)
		{
			Gizmos.color = Color.yellow;
			Gizmos.DrawWireSphere(
				Player.Instance.transform.TransformPoint(mFixedJoint.connectedAnchor), 0.05f);
			Gizmos.DrawWireSphere(
				transform.TransformPoint(mFixedJoint.anchor), 0.1f);
		}
	}

	//Override
	public override bool CanAction()
	{
		return true;
	}

	public override Type GetActionType()
	{
		return Type.PushPull;
	}

	// Other functions
	public void PlayerLockEnter()
	{
		// With the default values, the mass drops from 10000 to 50.
		rigidbody.mass = ActionMass;

		//To avoid rotate
		rigidbody.constraints |= RigidbodyConstraints.FreezeRotationX;
		rigidbody.constraints |= RigidbodyConstraints.FreezeRotationZ;

		//To avoid pull-up
		Vector3 position = transform.position;
		// Moves the object to half a unit above the player's position.
		position.y = Player.Instance.transform.position.y + 0.5f;
		transform.position = position;

		//To avoid moving up and down
		if (mSphereColl)
		{
			Destroy(mSphereColl);
		}
		// Any earlier sphere is replaced. The new half-unit sphere sits 0.01 below the centre.
		mSphereColl = gameObject.AddComponent<SphereCollider>();
		mSphereColl.radius = 0.5f;
		mSphereColl.center = new Vector3(0, -0.01f, 0);
		rigidbody.velocity = Vector3.zero;

		// Collisions with the player are ignored while locked and restored in PlayerLockExit.
		Physics.IgnoreCollision(collider, Player.Instance.collider, true);

		mFixedJoint = GetComponent<FixedJoint>();
		if (mFixedJoint == null)
		{
			mFixedJoint = gameObject.AddComponent<FixedJoint>();
		}
		// The break force is ActionMass times 10, which is 500 with the defaults. Raising
		// ActionMass therefore also makes the joint harder to break; when it breaks, OnJointBreak
		// ends the lock.
		if (mFixedJoint)
		{
			mFixedJoint.anchor = new Vector3(0, -0.5f, 0);
			mFixedJoint.connectedBody = Player.Instance.rigidbody;	
			mFixedJoint.breakForce = ActionMass * 10f;
		}

		mLockedToPlayer = true;
	}

	public void PlayerLockExit()
	{
		// Repeated or unlocked calls return here, before any state changes or player notification.
		if (mLockedToPlayer == false)
		{
			return;
		}

		rigidbody.mass = StaticMass;
		rigidbody.constraints &= ~RigidbodyConstraints.FreezeRotationX;
		rigidbody.constraints &= ~RigidbodyConstraints.FreezeRotationY;
		rigidbody.constraints &= ~RigidbodyConstraints.FreezeRotationZ;
		if (mFixedJoint)
		{
			Destroy(mFixedJoint);
		}
		if (mSphereColl)
		{
			Destroy(mSphereColl);
		}
		mSphereColl = null;
		rigidbody.velocity = Vector3.zero;

		Physics.IgnoreCollision(collider, Player.Instance.collider, false);

		mLockedToPlayer = false;
		mCanCheckForExit  = false;
		
		Player.Instance.OnMovableObjectTrigger(this, false);
	}
}

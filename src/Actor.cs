/*
 * Base MonoBehaviour for characters whose behaviour comes from a state object. Each Update sweeps
 * a sphere down to find ground, applies any state switch requested through SetState, and then runs
 * the current ActorState's hooks in a fixed order. LateUpdate reports animator transitions to the
 * same state, and FixedUpdate, IK and gizmo callbacks are also forwarded to it. Subclasses fill
 * mActorStates with one object per state index in Awake, and the state objects read back the
 * collider, ground hit and Direction exposed here.
 */
using UnityEngine;

public class Actor : MonoBehaviour
{
    protected const int MAX_STATES = 32;

    public GameObject BodyMesh;
    protected Animator mAnimator;
    public AnimatorStateInfo CurAnimState;
    public AnimatorStateInfo NextAnimState;
    protected int mPrevCurAnimHash;
    protected int mPrevNextAnimHash;

    protected CapsuleCollider mCapsuleColl;
    protected float mOriCollHeight;
    public static int LAYER_DEFAULT;
    public static int LAYER_SOLID;
    public static int LAYER_PLAYER;

    public Vector3 Gravity = Vector3.zero;

    protected ActorState mCurActorState;
    /// <summary>
    /// Holds the pending state index, where 0 means no request, so index 0 can never be requested
    /// through SetState.
    /// </summary>
    protected int mNextState;
    protected Vector3 mDirection = Vector3.zero; 
    protected ActorState[] mActorStates = new ActorState[MAX_STATES];
    protected Vector3 mRayOriginGround = Vector3.zero;
    protected RaycastHit mRayHitGround = new RaycastHit();
    protected bool mIsDead;

    public Animator Animator { get { return mAnimator; } }
    public Vector3 Direction 
    {
        get { return mDirection; }
        set { mDirection = value; }
    }
    public CapsuleCollider CapsuleColl { get { return mCapsuleColl; } }
    public float OriCollHeight { get { return mOriCollHeight; } }
    public ActorState CurActorState { get { return mCurActorState; } }
    public RaycastHit RayHitGround { get { return mRayHitGround; } }
    public bool IsDead
    {
        get { return mIsDead; }
        set 
        {
            // The ragdoll is turned on only when the actor goes from alive to dead; setting false
            // later leaves it as it is.
            if (!mIsDead && value)
            {
                EnableRagdoll(true);
            }
            mIsDead = value;
        }
    }

	protected virtual void Awake()
	{
        if (BodyMesh == null)
        {
            Debug.Log("BodyMesh == null!");
        }
        if (BodyMesh)
        {
            mAnimator = BodyMesh.GetComponent<Animator>();
            // Once detached, the mesh no longer inherits this transform, so it stays where it is
            // until something copies a pose onto it.
            BodyMesh.transform.parent = null;
        }

        mCapsuleColl = GetComponent<CapsuleCollider>();
        mOriCollHeight = mCapsuleColl.height;

        LAYER_DEFAULT = 1 << LayerMask.NameToLayer("Default");
        LAYER_SOLID = 1 << LayerMask.NameToLayer("Solid");
        LAYER_PLAYER = 1 << LayerMask.NameToLayer("Player");

        EnableRagdoll(false);
    }

	protected virtual void Start()
	{
        mDirection = transform.forward;
        transform.rotation = Quaternion.LookRotation(mDirection);
	}

    protected virtual void Update()
    {
        mRayOriginGround = transform.position + Vector3.up;

        // update ground ray hit
        float maxDist = 1.1f;
        int mask = LAYER_DEFAULT | LAYER_SOLID;
        // The sweep starts 1 unit above the feet and travels 1.1 units down, so the sphere's
        // centre reaches 0.1 below the feet; the radius is 0.05 under the capsule's.
        if (!Physics.SphereCast(mRayOriginGround, mCapsuleColl.radius - 0.05f,
            Vector3.down, out mRayHitGround, maxDist, mask))
        {
            // On a miss the hit has no collider, which IsGrounded reads as not grounded; only the
            // point is filled in, set to the end of the sweep.
            mRayHitGround.point = mRayOriginGround + Vector3.down * maxDist;
        }

        // update state
        if (mNextState != 0)
        {
            // A pending switch is applied before the hooks, so the new state's hooks already run
            // in this frame.
            SetStateActual(mNextState);
            mNextState = 0;
        }

        // update
        if (mCurActorState != null)
        {
            mCurActorState.OnStateCheck();
            mCurActorState.OnUpdateVelocity();
            mCurActorState.OnUpdateMesh();
            mCurActorState.OnAnimCheck();
            mCurActorState.OnUpdateAnim();
        }
    }

    protected virtual void LateUpdate()
    {
        // check anim state
        CurAnimState = Animator.GetCurrentAnimatorStateInfo(0);
        NextAnimState = Animator.GetNextAnimatorStateInfo(0);
        // A nonzero next hash means a transition is under way; the callback fires once per new
        // target hash, not on every frame of the blend.
        if (mPrevNextAnimHash != NextAnimState.nameHash &&
            NextAnimState.nameHash != 0)
        {
            // anim state will change
            if (mCurActorState != null)
            {
                mCurActorState.OnAnimWillChange(
                    CurAnimState.nameHash, NextAnimState.nameHash);
            }
            mPrevNextAnimHash = NextAnimState.nameHash;
        }
        // This compares against last frame's current hash, so OnAnimDidChange fires once, with the
        // previous and new hashes, on the frame the animator's current state changes.
        if (mPrevCurAnimHash != CurAnimState.nameHash)
        {
            // anim state did change
            if (mCurActorState != null)
            {
                mCurActorState.OnAnimDidChange(
                    mPrevCurAnimHash, CurAnimState.nameHash);
            }
            mPrevCurAnimHash = CurAnimState.nameHash;
        }
    }

    protected virtual void FixedUpdate()
    {
        if (mCurActorState != null) mCurActorState.FixedUpdate();
    }

    /// <summary>
    /// Unity sends OnAnimatorIK to scripts on the Animator's object, which here is the detached
    /// BodyMesh, so this public entry lets such a script pass the call on to the current state.
    /// </summary>
    public void CallOnAnimatorIK()
    { OnAnimatorIK(); }
    protected virtual void OnAnimatorIK()
    {
        if (mCurActorState != null)
        {
            mCurActorState.OnAnimatorIK();
        }
    }

    protected virtual void OnDrawGizmos()
    {
        if (mCurActorState != null)
        {
            mCurActorState.OnDrawGizmos();
        }
    }

    public void SetState(int state)
    {
        mNextState = state;
        // OnWillStart runs at once, while the old state's OnWillEnd and the new state's OnDidStart
        // wait for the next Update; the slot must hold a state or this call throws.
        mActorStates[mNextState].OnWillStart();
    }
    protected void SetStateActual(int state)
    {
        if (mCurActorState != null)
        {
            mCurActorState.OnWillEnd();
        }
        mCurActorState = mActorStates[state];
        if (mCurActorState == null)
        {
            Debug.LogError("mCurActorState is NULL!");
        }
        if (mCurActorState != null) 
        {
            mCurActorState.OnDidStart();
        }
    }

    public void SetColliderHeight(float height)
    {
        CapsuleCollider coll = mCapsuleColl;
        coll.height = height;
        Vector3 center = coll.center;
        // This keeps the capsule's bottom at the transform origin: height 1.6 with radius 0.3
        // gives centre 0.8, while height 0.4 gives 0.2, which is raised to 0.3 so the
        // sphere-shaped capsule still rests on the origin.
        center.y = coll.height * 0.5f;
        if (center.y < coll.radius)
        {
            center.y = coll.radius;
        }
        coll.center = center;
    }
    public bool IsGrounded()
    {
        if (mRayHitGround.collider)
        {
            return true;
        }
        return false;
    }

    public virtual void EnableRagdoll(bool enable)
    {

    }
}

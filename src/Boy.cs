/*
 * The companion character built on Actor, kept as a single static instance whose states move it
 * with a NavMeshAgent. Awake sets up the base actor, keeps the agent off until a motion state
 * enables it, loads the animation hashes and fills the state slots. Update falls back to Follow
 * whenever no state is current or pending. The nav helpers compute paths and destinations toward
 * Player.Instance for the states to use.
 */
using UnityEngine;

[RequireComponent(typeof(NavMeshAgent))]
[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(CapsuleCollider))]
public class Boy : Actor
{
    public enum State
    {
        None = 0,
        Follow,
        Stay,
        Sleep,
        Travel,
        Hold,
        Max,
    }

    protected NavMeshAgent mNavAgent;
    protected static Boy mInstance = null;
    protected NavMeshPath mTempPath;
    public Bear Bear;
    [HideInInspector]
    public float WalkTeddySpeedMax = 0.6f;
    [HideInInspector]
    public float WalkSpeedMax = 1.3f;
    protected bool mHasTeddy = true;


    public NavMeshAgent NavAgent { get { return mNavAgent; } }
    public static Boy Instance { get { return mInstance; } }
    public bool HasTeddy { get { return mHasTeddy; } }

    protected override void Awake()
    {
        base.Awake();
        // The last Boy to wake becomes the instance.
        mInstance = this;
        
        // nav initialize
        mNavAgent = GetComponent<NavMeshAgent>();
        mNavAgent.enabled = false;
        mTempPath = new NavMeshPath();

        // set animation hashes
        BoyAnim.SetAnimationHashes();

        // initialize teddy
        EnableTeddy(mHasTeddy);

        // create states (the order is same with "State" enum)
        mActorStates[(int)State.Follow] = new BoyStateFollow(this);
        mActorStates[(int)State.Stay] = new BoyStateStay(this);
        mActorStates[(int)State.Sleep] = new BoyStateSleep(this);
        // Only these four slots are filled, so SetState must be given one of them.
        mActorStates[(int)State.Hold] = new BoyStateHold(this);
    }

    protected override void Update()
    {
        if (GetStateType() == State.None &&
            mNextState == (int)State.None)
        {
            // This switches directly, so Follow's OnWillStart is not run for this first state.
            SetStateActual((int)State.Follow);
        }

        base.Update();
    }

    protected override void OnDrawGizmos()
    {
        // States and the collider exist only after Awake, so nothing is drawn in edit mode.
        if (!Application.isPlaying) return;

        base.OnDrawGizmos();

        Vector3 point = transform.position;
        point.y += mCapsuleColl.height * 0.5f;

        // draw direction
        Gizmos.color = Color.cyan;
        point.y += 0.01f;
        Gizmos.DrawLine(point, point + mDirection);

        // draw velocity
        Gizmos.color = Color.red;
        point.y += 0.01f;
        Gizmos.DrawLine(point, point + rigidbody.velocity * 0.1f);
    }

    public BoyState SetState(State state)
    {
        base.SetState((int)state);
        // Returns the requested state object, which becomes current only on the next Update.
        return GetState(state);
    }
    public State GetStateType()
    {
        if (mCurActorState == null)
        {
            return State.None;
        }
        return (State)mCurActorState.GetState();
    }
    public BoyState GetState(State state)
    {
        return (BoyState)mActorStates[(int)state];
    }

    public bool IsPlayerReachable()
    {
        // Area mask -1 includes all areas; only a complete path counts, so a partial path reports
        // false.
        NavMesh.CalculatePath(transform.position,
            Player.Instance.transform.position,
            -1, mTempPath);
        if (mTempPath.status == NavMeshPathStatus.PathComplete)
            return true;
        return false;
    }

    public NavMeshPathStatus SetNavDestToPlayer()
    {
        return SetNavDest(Player.Instance.transform.position);
    }

    public NavMeshPathStatus SetNavDest(Vector3 position)
    {
        mNavAgent.SetDestination(position);
        return mNavAgent.path.status;
    }

    public void EnableTeddy(bool enable)
    {
        // This only shows or hides the bear; HasTeddy is left unchanged.
        if (Bear == null) return;
        Bear.gameObject.SetActive(enable);
    }
}

/*
 * Holding state: on request it selects the teddy idle and swaps the agent's speed, acceleration
 * and angular speed for 10, 100 and 360, saving the old values, which it restores when the state
 * ends. As a gizmo it draws a small wire sphere at mTargetHoldPos.
 */
using UnityEngine;

public class BoyStateHold : BoyState
{
    public float mMaxDragDistance = 1f;
    protected float mMaxDragDistanceSqr;
    protected Vector3 mTargetHoldPos = Vector3.zero;
    protected float mOriNavSpeed;
    protected float mOriNavAcc;
    protected float mOriNavAng;

	public BoyStateHold(Actor actor) : base(actor)
	{
        // Computed once from the initializer value, 1, so later edits to mMaxDragDistance do not
        // change it.
        mMaxDragDistanceSqr = mMaxDragDistance * mMaxDragDistance;
	} // initializer

    public override void OnWillStart()
    {
        base.OnDidStart();

        mAnimWalk = BoyAnim.Walk.None;
        mAnimIdle = BoyAnim.Idle.Teddy;
        // Saved at request time, so these are the values the outgoing state left in place.
        mOriNavSpeed = mBoy.NavAgent.speed;
        mOriNavAcc = mBoy.NavAgent.acceleration;
        mOriNavAng = mBoy.NavAgent.angularSpeed;
        mBoy.NavAgent.speed = 10;
        mBoy.NavAgent.acceleration = 100;
        mBoy.NavAgent.angularSpeed = 360;
    }

    public override void OnWillEnd()
    {
        base.OnWillEnd();

        mAnimWalk = BoyAnim.Walk.None;
        mAnimIdle = BoyAnim.Idle.None;
        mBoy.NavAgent.speed = mOriNavSpeed;
        mBoy.NavAgent.acceleration = mOriNavAcc;
        mBoy.NavAgent.angularSpeed = mOriNavAng;
    }

    public override void OnAnimatorIK()
    {
        base.OnAnimatorIK();
    }

    public override void OnDrawGizmos()
    {
        base.OnDrawGizmos();

        Gizmos.color = Color.green;
        Gizmos.DrawWireSphere(mTargetHoldPos, 0.1f);
    }

    public override int GetState()
    {
        return (int)Boy.State.Hold;
    }
}

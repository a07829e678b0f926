/*
 * Makes the boy follow the player using two sub-states. While standing, he only turns to face the
 * player if the player is within 4 units, and starts walking when the player is farther away and a
 * complete path exists. While moving, he re-targets the agent at the player every frame and stops
 * within 2 units or when the agent has less than 0.5 left. Walk and idle animations pick the teddy
 * variant when HasTeddy is set.
 */
using UnityEngine;

public class BoyStateFollow : BoyStateMotion
{
    public enum State
    {
        Stand = 0,
        Move,
    }

    /// <summary>
    /// Starts at Stand and is not reset when the state is left or re-entered.
    /// </summary>
    protected State mState;

	public BoyStateFollow(Actor actor) : base(actor)
	{
	} // initializer

    public override void OnWillStart()
    {
        base.OnDidStart();

        mAnimWalk = BoyAnim.Walk.None;
        mAnimIdle = BoyAnim.Idle.None;
    }
    public override void OnWillEnd()
    {
        base.OnWillEnd();

        mAnimWalk = BoyAnim.Walk.None;
        mAnimIdle = BoyAnim.Idle.None;
    }

    public override void OnStateCheck()
    {
        base.OnStateCheck();

        if (mState == State.Stand)
        {
            Vector3 distVec = Player.Instance.transform.position - mBoy.transform.position;
            float dist = distVec.magnitude;
            const float FOLLOW_DIST = 4f;
            if (dist < FOLLOW_DIST)
            {
                // Height is dropped before normalizing, so the facing direction stays level.
                distVec.y = 0;
                distVec.Normalize();
                mBoy.Direction = distVec;
            }
            else
            {
                // check player is reachable
                if (mBoy.IsPlayerReachable())
                {
                    if (mBoy.HasTeddy)
                    {
                        // Speed is fixed when the walk starts: 0.6 with the teddy, 1.3 without.
                        mBoy.NavAgent.speed = mBoy.WalkTeddySpeedMax;
                    }
                    else
                    {
                        mBoy.NavAgent.speed = mBoy.WalkSpeedMax;
                    }
                    PlayAnimWalk();
                    mState = State.Move;
                }
            }
        }
        else if (mState == State.Move)
        {
            bool arrive = false;

            Vector3 distVec = Player.Instance.transform.position - mBoy.transform.position;
            float dist = distVec.magnitude;
            // He stops at 2 but starts only beyond 4, so between them distance alone neither
            // starts nor ends a walk; for example, a player 3 away leaves him in his current
            // sub-state.
            const float FOLLOW_DIST = 2f;
            if (dist < FOLLOW_DIST)
            {
                mBoy.NavAgent.Stop();
                arrive = true;
            }
            else
            {
                mBoy.SetNavDestToPlayer();

                mBoy.Direction = mBoy.transform.forward;
            }

            // He also stops when the agent's path, complete or partial, has less than 0.5 left, so
            // with a partial path the walk ends near the path's end.
            if (mBoy.NavAgent.pathStatus == NavMeshPathStatus.PathComplete
                || mBoy.NavAgent.pathStatus == NavMeshPathStatus.PathPartial)
            {
                if (mBoy.NavAgent.remainingDistance < 0.5f)
                {
                    arrive = true;
                }
            }

            if (arrive)
            {
                PlayAnimIdle();
                mState = State.Stand;
            }
        }
    }

    public override int GetState()
    {
        return (int)Boy.State.Follow;
    }

    public void PlayAnimIdle()
    {
        mAnimWalk = BoyAnim.Walk.None;
        if (mBoy.HasTeddy)
        {
            mAnimIdle = BoyAnim.Idle.Teddy;
        }
        else
        {
            mAnimIdle = BoyAnim.Idle.None;
        }
    }

    public void PlayAnimWalk()
    {
        if (mBoy.HasTeddy)
        {
            mAnimWalk = BoyAnim.Walk.Teddy;
        }
        else
        {
            mAnimWalk = BoyAnim.Walk.Normal;
        }
        mAnimIdle = BoyAnim.Idle.None;
    }
}

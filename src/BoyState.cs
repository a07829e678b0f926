/*
 * Shared base for the boy's states: it casts the actor to Boy, copies the root pose onto the
 * detached body mesh, and each frame pushes three animation selectors to the animator's integer
 * parameters. The selectors are static, so every state instance reads and writes the same values,
 * and whatever one state leaves set stays in effect after a switch.
 */
using UnityEngine;

public class BoyState : ActorState
{
    protected Boy mBoy;
    protected static BoyAnim.Idle mAnimIdle = BoyAnim.Idle.None;

    public static BoyAnim.Idle AnimIdle
    {
        get { return mAnimIdle; }
        set { mAnimIdle = value; }
    }

    protected static BoyAnim.Walk mAnimWalk = BoyAnim.Walk.None;
    public static BoyAnim.Walk AnimWalk { 
        get { return mAnimWalk; } 
        set { mAnimWalk = value; }
    }

    protected static BoyAnim.Sleep mAnimSleep = BoyAnim.Sleep.None;
    public static BoyAnim.Sleep AnimSleep
    {
        get { return mAnimSleep; }
        set { mAnimSleep = value; }
    }

	public BoyState(Actor actor) : base(actor)
	{
        // Throws if the actor is not a Boy.
        mBoy = (Boy)actor;
	}

    public override void OnUpdateMesh()
    {
        base.OnUpdateMesh();

        // The body mesh was unparented in Awake, so each state copies the root pose to it every frame.
        mBoy.BodyMesh.transform.position = mBoy.transform.position;
        mBoy.BodyMesh.transform.rotation = mBoy.transform.rotation;
    }

    public override void OnUpdateAnim()
    {
        base.OnUpdateAnim();

        mActor.Animator.SetInteger("IdleType", (int)mAnimIdle);
        mActor.Animator.SetInteger("WalkType", (int)mAnimWalk);
        mActor.Animator.SetInteger("SleepType", (int)mAnimSleep);
    }
}

/*
 * Keeps the boy in place with the teddy idle selected whatever HasTeddy is; each frame he turns
 * toward the player, on the level plane, only while the player is within 4 units. As a motion
 * state it keeps the nav agent enabled, but no destination is set here.
 */
using UnityEngine;

public class BoyStateStay : BoyStateMotion
{
	public BoyStateStay(Actor actor) : base(actor)
	{
	} // initializer

    public override void OnWillStart()
    {
        base.OnDidStart();

        mAnimIdle = BoyAnim.Idle.Teddy;
    }

    public override void OnWillEnd()
    {
        base.OnWillEnd();

        mAnimIdle = BoyAnim.Idle.None;
    }

    public override void OnStateCheck()
    {
        base.OnStateCheck();

        Vector3 distVec = Player.Instance.transform.position - mBoy.transform.position;
        float dist = distVec.magnitude;
        const float FOLLOW_DIST = 4f;
        if (dist < FOLLOW_DIST)
        {
            distVec.y = 0;
            distVec.Normalize();
            mBoy.Direction = distVec;
        }
    }

    public override int GetState()
    {
        return (int)Boy.State.Stay;
    }
}

/*
 * Base for states that move the boy: the agent is on only while such a state is current, and each
 * physics step adds a force equal to Gravity times mass.
 */
using UnityEngine;

public class BoyStateMotion : BoyState
{
	public BoyStateMotion(Actor actor) : base(actor)
	{
	} // initializer

    public override void OnDidStart()
    {
        base.OnDidStart();

        mBoy.NavAgent.enabled = true;
    }
    public override void OnWillEnd()
    {
        base.OnWillEnd();

        mBoy.NavAgent.enabled = false;
    }

    public override void FixedUpdate()
    {
        base.FixedUpdate();

        // With mass 40 and Gravity of 9.8 downward this pushes 392 N, giving an acceleration equal
        // to Gravity; Gravity starts at zero.
        mBoy.rigidbody.AddForce(mBoy.Gravity * mBoy.rigidbody.mass);
    }
}

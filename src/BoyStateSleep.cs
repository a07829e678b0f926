/*
 * Sleep state: it selects the normal sleep animation when requested and clears it when left; it
 * moves nothing and leaves the nav agent alone.
 */
using UnityEngine;

public class BoyStateSleep : BoyState
{
	public BoyStateSleep(Actor actor) : base(actor)
	{
	} // initializer

    public override void OnWillStart()
    {
        base.OnWillStart();

        mAnimSleep = BoyAnim.Sleep.Normal;
    }

    public override void OnWillEnd()
    {
        base.OnWillEnd();

        mAnimSleep = BoyAnim.Sleep.None;
    }

    public override int GetState()
    {
        return (int)Boy.State.Sleep;
    }
}

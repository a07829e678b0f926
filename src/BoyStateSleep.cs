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

    public override void OnUpdateMesh()
    {
        base.OnUpdateMesh();

        // The body mesh was unparented in Awake, so sleep copies the root pose to it every frame.
        mBoy.BodyMesh.transform.position = mBoy.transform.position;
        mBoy.BodyMesh.transform.rotation = mBoy.transform.rotation;
    }

    public override int GetState()
    {
        return (int)Boy.State.Sleep;
    }
}

/*
 * Base for per-state behaviour: every hook is an empty virtual that Actor calls at the matching
 * point of its frame, so subclasses override only the hooks they need. GetState returns the state
 * index a subclass stands for, 0 here.
 */
using UnityEngine;

public class ActorState 
{
    protected Actor mActor;
    protected int mAnimFlag;

    public ActorState(Actor actor)
    {
        mActor = actor;
    }

    public virtual void OnWillStart()
    {
    }
    public virtual void OnDidStart()
    {
    }
    public virtual void OnWillEnd()
    {
    }

    public virtual void OnAnimWillChange(int animFrom, int animTo)
    {
    }
    public virtual void OnAnimDidChange(int animFrom, int animTo)
    {
    }

    public virtual void OnStateCheck()
    {
    }
    public virtual void OnUpdateVelocity()
    {
    }
    public virtual void OnUpdateMesh()
    {
    }
    public virtual void OnAnimCheck()
    {
    }
    public virtual void OnUpdateAnim()
    {
    }

    public virtual void FixedUpdate()
    {
    }

    public virtual void OnAnimatorIK()
    {
    }

    public virtual void OnDrawGizmos()
    {
    }

    public virtual void OnCollisionEnter(Collision collision)
    {
    }

    /// <summary>
    /// Boy casts this value to its State enum, so subclasses return their own enum value.
    /// </summary>
    public virtual int GetState()
    {
        return 0;
    }
    protected virtual float GetSpeedMax()
    {
        return 0;
    }

}

/*
 * Sits on the animator's object and, on every IK pass, pins the right hand at full weight to
 * IKObj's position and rotation; IKObj must be assigned.
 */
using UnityEngine;

public class BoyMesh : MonoBehaviour
{
    protected Animator mAnimator;
    public Transform IKObj;

    protected void Awake()
    {
        mAnimator = GetComponent<Animator>();
    }

    protected void OnAnimatorIK()
    {
        mAnimator.SetIKPositionWeight(AvatarIKGoal.RightHand, 1);
        mAnimator.SetIKRotationWeight(AvatarIKGoal.RightHand, 1);
        mAnimator.SetIKPosition(AvatarIKGoal.RightHand, IKObj.position);
        mAnimator.SetIKRotation(AvatarIKGoal.RightHand, IKObj.rotation);
    }
}

/*
 * Base class for every player state. It keeps a typed Player reference and the animation values
 * the states share, and each OnUpdateAnim pushes them to Animator parameters. The animation fields
 * are static, so a value set by one state, such as the hand hover mode, stays in effect after a
 * state change until some state clears it.
 */
using UnityEngine;

public class PlayerState : ActorState
{
	// ------------------------------
	
	protected Player mPlayer;
	
	protected static bool mIsWalkingBack					= false;
	public static float mAnimRunLand						= 0.0f;
	protected static PlayerAnim.LadderClimb mAnimLadderClimb	= PlayerAnim.LadderClimb.None;
	protected static bool mAnimLadderClimbMask				= false;
	protected static PlayerAnim.LedgeClimb mAnimLedgeClimb	= PlayerAnim.LedgeClimb.None;
	protected static PlayerAnim.Crouch mAnimCrouch			= PlayerAnim.Crouch.None;
	protected static PlayerAnim.HandHover mAnimHandHover	= PlayerAnim.HandHover.None;

	protected const float BACK_ANGLE						= 120f;		// 움직이는 방향이 이 각을 넘으면 입력 무시


	/// <summary>
	/// These bits are tested in mAnimFlag. For example, a flag of 0x0004 sets both IsMoving and
	/// IsRunning to true.
	/// </summary>
	protected static int ANIM_FLAG__BOOL_WALK				= 0x0002;

	protected static int ANIM_FLAG__BOOL_RUN				= 0x0004;
	
	protected static int ANIM_FLAG__BOOL_PUSH_PULL			= 0x1000;
	protected static int ANIM_FLAG__BOOL_PUSH				= 0x2000;
	protected static int ANIM_FLAG__BOOL_PULL				= 0x4000;

	// ------------------------------
	
	public PlayerState(Actor actor) : base(actor)
	{
		// The cast means this state only works with a Player. Any other Actor throws an
		// InvalidCastException here.
		mPlayer = (Player)actor;
	}

	// ------------------------------

	public override void OnUpdateAnim()
	{
		base.OnUpdateAnim();

		// Mecanim的各种参数赋值
		mActor.Animator.SetBool("IsGrounded", mActor.IsGrounded());

		bool isMoving = ((mAnimFlag & ANIM_FLAG__BOOL_WALK) > 0) || 
						 ((mAnimFlag & ANIM_FLAG__BOOL_RUN) > 0);
		mActor.Animator.SetBool("IsMoving", isMoving);
		mActor.Animator.SetBool("IsRunning", ((mAnimFlag & ANIM_FLAG__BOOL_RUN) > 0));
		mActor.Animator.SetBool("ClimbMask", mAnimLadderClimbMask);

		mActor.Animator.SetBool("IsPushPull", ((mAnimFlag & ANIM_FLAG__BOOL_PUSH_PULL) > 0));
		mActor.Animator.SetBool("IsPushing", ((mAnimFlag & ANIM_FLAG__BOOL_PUSH) > 0));
		mActor.Animator.SetBool("IsPulling", ((mAnimFlag & ANIM_FLAG__BOOL_PULL) > 0));

		mActor.Animator.SetFloat("RunLand", mAnimRunLand);
		mActor.Animator.SetInteger("CrouchType", (int)mAnimCrouch);
		mActor.Animator.SetInteger("HandHoverType", (int)mAnimHandHover);
		mActor.Animator.SetInteger("LadderClimbType", (int)mAnimLadderClimb);
		mActor.Animator.SetInteger("LedgeClimbType", (int)mAnimLedgeClimb);
	}
}

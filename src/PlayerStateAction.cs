/*
 * Moves the player onto a recorded action pose, then either presses a switch or hands over to the
 * push/pull state. OnDidStart stops the body, turns off collisions with level layers, starts a 0.5
 * s eased lerp to CurActionTransform, aims the camera at LookActionObject and blocks camera input.
 * When that lerp finishes, a switch crossfades to SWITCH_DOWN and messages the target's parent,
 * while a push/pull goes straight to PushPull. FinishExit restores collisions and camera settings
 * on the way out.
 */
using UnityEngine;

public class PlayerStateAction : PlayerStateTranslation
{
	public	enum Type
	{
		Switch = 0,
		PushPull,
	}
	
	// ------------------------------
	
	protected Type				mActionType		= Type.Switch;
	
	// ------------------------------
	
	protected enum ActionState
	{
		None = 0,
		Enter,
		Play,
	}
	
	/// <summary>
	/// Enter covers the approach lerp, and Play covers the switch animation. None means the action
	/// has finished or has not started.
	/// </summary>
	protected ActionState		mState			= ActionState.None;
	
	// ------------------------------
	
	protected int				mActionAnim		= 0;
	
	// ------------------------------
	
	public Type ActionType
	{
		get {return (mActionType);}
		set {mActionType = value;}
	}
	
	public int ActionAnim
	{
		get {return (mActionAnim);}
		set {mActionAnim = value;}
	}
	
	// ------------------------------

	public PlayerStateAction(Actor actor) : base(actor)
	{
	}
	
	// ------------------------------
	
	public override void OnDidStart()
	{
		base.OnDidStart();
		
		// 움직이는 속도 초기화
		mPlayer.rigidbody.velocity = Vector3.zero;
		mPlayer.IgnoreCollisions(true);
		
		Vector3 fromPos = mPlayer.transform.position;
		Vector3 toPos = mPlayer.CurActionTransform.Position;

		// The lerp id "ActionEnter" is what OnLerpDidFinish matches on to start the second phase.
		Lerp("ActionEnter", 0.5f, fromPos, toPos, Quaternion.LookRotation(mPlayer.Direction), Quaternion.LookRotation(mPlayer.CurActionTransform.Forward), TweenType.EaseInOut);

		// Reads LookActionObject, so FindLookActionObject must have set it before this state is
		// entered.
		Vector3 cameraDir = (mPlayer.LookActionObject.transform.position - mPlayer.CameraPlayer.transform.position);
		cameraDir.Normalize();
		mPlayer.CameraPlayer.SetupOriginDirForAction(cameraDir, true);
		mPlayer.CameraPlayer.ClampVertAngle = true;

		mPlayer.CameraPlayer.CanInput = false;
		
		// Switch 인 경우
		if(mActionType == Type.Switch)
		{
			PlayerState.mAnimHandHover = PlayerAnim.HandHover.Switch;
		} 
		
		// PushPull 인 경우
		else if(mActionType == Type.PushPull)
		{
			PlayerState.mAnimHandHover = PlayerAnim.HandHover.PushPull;
		}
		
		mState = ActionState.Enter;	
	}

	public override void OnWillEnd()
	{
		base.OnWillEnd();
		
		PlayerState.mAnimHandHover = PlayerAnim.HandHover.None;
	}

	public override void OnAnimWillChange(int animFrom, int animTo)
	{
		base.OnAnimWillChange(animFrom, animTo);
		
		// Leaving the SWITCH_DOWN animation ends a switch action and returns the player to Stand.
		if(animFrom == PlayerAnim.SWITCH_DOWN)
		{
			mState = ActionState.None;
			FinishExit();
		}		
	}
	
	public override void OnStateCheck()
	{
		base.OnStateCheck();
		
		if(mState == ActionState.Enter)
		{
			// 카메라는 스위치를 바라보는 상태
			Vector3 cameraDir = (mPlayer.LookActionObject.transform.position - mPlayer.CameraPlayer.transform.position);
			cameraDir.Normalize();
			mPlayer.CameraPlayer.SetupOriginDirForAction(cameraDir, true);
		}
	}

	public override void OnUpdateMesh()
	{
		base.OnUpdateMesh();

		// Lerp를 시킬 경우 Rootmotion 값을 무시한다.
		mPlayer.BodyMesh.transform.position = Vector3.Lerp(mPlayer.BodyMesh.transform.position, mPlayer.transform.position, Time.deltaTime * 100f);
		Quaternion toRot = Quaternion.LookRotation(mPlayer.CurActionTransform.Forward);
		mPlayer.BodyMesh.transform.rotation = Quaternion.RotateTowards(mPlayer.BodyMesh.transform.rotation, 
		                                                               toRot, 
		                                                               Time.deltaTime * 90f);
	}

	protected override void OnLerpDidFinish(string lerpID)
	{
		base.OnLerpDidFinish(lerpID);
		
		if(lerpID == "ActionEnter")
		{
			// Switch 의 경우
			if(mActionType == Type.Switch)
			{			
				PlayerState.mAnimHandHover = PlayerAnim.HandHover.None;

				mPlayer.Animator.CrossFade(PlayerAnim.SWITCH_DOWN, 0.05f);
				// The switch is notified through SendMessage on the action transform's parent, and
				// only when that parent exists.
				if(mPlayer.CurActionTransform.Parent)
				{
					mPlayer.CurActionTransform.Parent.SendMessage("Switch");
				}
				
				mPlayer.CameraPlayer.CanInput = true;
				
				mState = ActionState.Play;
			}
			
			// PushPull 의 경우
			else if(mActionType == Type.PushPull)
			{
				PlayerState.mAnimHandHover = PlayerAnim.HandHover.None;

				mPlayer.CameraPlayer.CanInput = true;
				// FinishExit sets Stand before PushPull is set, so collisions and camera settings
				// are already restored when PushPull starts.
				mState = ActionState.None;
				FinishExit();
				mPlayer.SetState(Player.State.PushPull);
			}
		}
	}
	
	public override int GetState()
	{
		return ((int)Player.State.Action);
	}
	
	/// <summary>
	/// Undoes OnDidStart's collision and camera changes before leaving for Stand.
	/// </summary>
	protected void FinishExit()
	{
		mPlayer.IgnoreCollisions(false);
		mPlayer.CameraPlayer.ResetOriginDirForAction();
		mPlayer.CameraPlayer.ClampVertAngle = false;
		mPlayer.SetState(Player.State.Stand);
	}
}

/*
 * Moves the player on a ladder as a series of tweened hops between step positions supplied by the
 * ladder object. Entry zeroes velocity, ignores collisions and tweens onto the nearest step.
 * OnLerpDidFinish advances ClimbState when each named tween ends. Only in Idle does OnStateCheck
 * read input to start a down, exit or up tween. mClimbPosFrom holds the settled position and
 * mClimbPosTo the current target, copied across on every finish. FinishExit, reached through the
 * exit tween or the action button, restores collisions and camera and switches to Stand.
 */
using UnityEngine;

public class PlayerStateLadderClimb : PlayerStateTranslation
{
	/// <summary>
	/// Enter and Exit are short eased tweens on and off the ladder. Up and Down are one-step linear
	/// climbs. Idle is the only value in which movement input is read.
	/// </summary>
	protected enum ClimbState
	{
		None = 0,
		Enter,
		Idle,
		Up,
		Down,
		Exit,
	};
	
	/// <summary>
	/// Duration in seconds of one step up or down, compared with 0.25 for entering or leaving.
	/// </summary>
	protected const float mClimbLerpTime = 1.1f;
	
	protected ClimbState mState;
	protected Vector3 mClimbPosFrom = Vector3.zero;
	protected Vector3 mClimbPosTo = Vector3.zero;
	
	public PlayerStateLadderClimb(Actor actor) : base(actor)
	{
	}
	
	public override void OnDidStart()
	{
		base.OnDidStart();
		
		LadderObject ladderObject = mPlayer.LadderObject;
		
		// Setup action transform.
		{
			mPlayer.CurActionTransform.CopyFromTransform(ladderObject.transform);
		}
		
		// From here on the player is moved only by tweens. FinishExit turns collisions back on.
		mPlayer.rigidbody.velocity = Vector3.zero;
		mPlayer.IgnoreCollisions(true);
		
		mClimbPosFrom = mPlayer.transform.position;
		mClimbPosTo = ladderObject.GetNearestStepPos(mPlayer.transform.position);
		
		// Over 0.25 seconds the player turns from its movement direction to face the ladder's
		// forward while sliding onto the nearest step.
		Lerp("ClimbEnter", 0.25f, mClimbPosFrom, mClimbPosTo,
			Quaternion.LookRotation(mPlayer.Direction),
			Quaternion.LookRotation(ladderObject.transform.forward), TweenType.EaseInOut);
		
		mPlayer.CameraPlayer.SetupOriginDirForAction(ladderObject.transform.forward, true);
		mPlayer.CameraPlayer.ClampVertAngle = true;
		
		// Setup animation.
		mAnimLadderClimb = PlayerAnim.LadderClimb.Idle;
		mPlayer.Animator.CrossFade(PlayerAnim.LADDER_CLIMB_IDLE, 0.5f);
		
		// Until "ClimbEnter" finishes, both climbing input and the action-button exit are ignored.
		mState = ClimbState.Enter;
	}
	
	public override void OnWillEnd()
	{
		base.OnWillEnd();
		
		// Cleanup animation.
		mAnimLadderClimb = PlayerAnim.LadderClimb.None;
		mAnimLadderClimbMask = false;
		
		// Stop climb audio if playing.
		{
			mPlayer.audio.loop = false;
			mPlayer.audio.Stop();
			mPlayer.audio.clip = null;
		}
	}
	
	public override void OnStateCheck()
	{
		base.OnStateCheck();
		
		LadderObject ladderObject = mPlayer.LadderObject;
		
		float camAngle = Utils.AngleAroundAxis(ladderObject.transform.forward, mPlayer.CameraPlayer.transform.forward, Vector3.up);
		// The mask is on when the camera is turned more than 40 and less than 180 degrees from the
		// ladder's forward about the vertical. For example, 90 gives true, while -90 gives false.
		if(camAngle > 40 && camAngle < 180){
			mAnimLadderClimbMask = true;
		}else{
			mAnimLadderClimbMask = false;
		}
		
		if(mState == ClimbState.Idle){
			Vector3 climbPosT = mClimbPosFrom;
			
			float dirAngle = Utils.AngleAroundAxis(ladderObject.transform.forward, mPlayer.Direction, Vector3.up);
			
			if(mState != ClimbState.Enter && mState != ClimbState.Exit
				&& mPlayer.InpMag > 0){
				bool isOffEdge = false;
				// Leaving is offered on the last step, or when the movement direction is 60
				// degrees or more off the ladder's forward on either side.
				if(ladderObject.IsOnLastStep(mClimbPosFrom)){
					isOffEdge = true;
				}else if(dirAngle >= 60 || dirAngle <= -60){
					isOffEdge = true;
				}
				
				// The branches run in priority order: down, then exit, then up. So on the last
				// step, forward input exits the ladder rather than climbing, as long as GetExitPos
				// finds a position.
				if(mPlayer.InpDirection.z < -0.1f && ladderObject.GetNearestStepPosDown(mClimbPosFrom, out climbPosT)){
					mClimbPosTo = climbPosT;
					Lerp("ClimbDown", mClimbLerpTime, mClimbPosFrom, mClimbPosTo,
						Quaternion.LookRotation(ladderObject.transform.forward),
						Quaternion.LookRotation(ladderObject.transform.forward), TweenType.Linear);
					
					mAnimLadderClimb = PlayerAnim.LadderClimb.Down;
					mState = ClimbState.Down;
						
					// Play climb audio.
					if(!mPlayer.audio.isPlaying || mPlayer.audio.clip != mPlayer.ClimbSFX){
						mPlayer.audio.clip = mPlayer.ClimbSFX;
						mPlayer.audio.loop = true;
						mPlayer.audio.Play();
					}
				}else if(isOffEdge && ladderObject.GetExitPos(mClimbPosFrom, mPlayer.Direction, out climbPosT)){
					mClimbPosTo = climbPosT;
					Lerp("ClimbExit", 0.25f, mClimbPosFrom, mClimbPosTo,
						Quaternion.LookRotation(ladderObject.transform.forward),
						Quaternion.LookRotation(ladderObject.transform.forward), TweenType.EaseInOut);
					
					mAnimLadderClimb = PlayerAnim.LadderClimb.None;
					mState = ClimbState.Exit;
				}else if(mPlayer.InpDirection.z > 0.1f && ladderObject.GetNearestStepPosUp(mClimbPosFrom, out climbPosT)){
					mClimbPosTo = climbPosT;
					Lerp("ClimbUp", mClimbLerpTime, mClimbPosFrom, mClimbPosTo,
						Quaternion.LookRotation(ladderObject.transform.forward),
						Quaternion.LookRotation(ladderObject.transform.forward), TweenType.Linear);
					
					mAnimLadderClimb = PlayerAnim.LadderClimb.Up;
					mState = ClimbState.Up;
					
					// Play climb audio.
					if(!mPlayer.audio.isPlaying || mPlayer.audio.clip != mPlayer.ClimbSFX){
						mPlayer.audio.clip = mPlayer.ClimbSFX;
						mPlayer.audio.loop = true;
						mPlayer.audio.Play();
					}
				}
			}
		}
		
		// Handle player exit ladder with action input.
		if(InputController.GetButtonDown(InputController.Button.Action)
			&& mState != ClimbState.Enter && mState != ClimbState.Exit){
			mAnimLadderClimb = PlayerAnim.LadderClimb.None;
			FinishExit();
		}
		
		// Volume is fixed at 0.2 on every check, which makes pitch 0.7.
		mPlayer.audio.volume = 0.2f;
		mPlayer.audio.pitch = 0.5f + mPlayer.audio.volume;
	}
	
	public override void OnUpdateMesh()
	{
		base.OnUpdateMesh();
		// At 60 fps the factor is about 1.67, which Lerp clamps to 1, so the mesh effectively
		// snaps to the player position.
		mPlayer.BodyMesh.transform.position = Vector3.Lerp(mPlayer.BodyMesh.transform.position, mPlayer.transform.position, Time.deltaTime * 100.0f);
		
		Quaternion rotT = Quaternion.LookRotation(mPlayer.transform.forward);
		// The mesh turns at most 360 degrees per second toward the player's facing.
		mPlayer.BodyMesh.transform.rotation = Quaternion.RotateTowards(mPlayer.BodyMesh.transform.rotation,
			rotT, Time.deltaTime * 360.0f);
	}
	
	protected override void OnLerpDidFinish(string lerpID)
	{
		base.OnLerpDidFinish(lerpID);
		if(lerpID == "ClimbEnter"){
			// The finished target becomes the settled position that the next step or exit is
			// measured from.
			mClimbPosFrom = mClimbPosTo;
			mState = ClimbState.Idle;
			
			if(mPlayer.ClimbEnterSFX){
				AudioSource.PlayClipAtPoint(mPlayer.ClimbEnterSFX, mClimbPosFrom);
			}
		}else if(lerpID == "ClimbExit"){
			mClimbPosFrom = mClimbPosTo;
			// The state is cleared before FinishExit switches the player to Stand.
			mState = ClimbState.None;
			FinishExit();
		}else if(lerpID == "ClimbUp"){
			mClimbPosFrom = mClimbPosTo;
			
			mAnimLadderClimb = PlayerAnim.LadderClimb.Idle;
			mState = ClimbState.Idle;
			
			// Stop climb audio.
			if(mPlayer.audio.isPlaying && mPlayer.audio.clip == mPlayer.ClimbSFX){
				mPlayer.audio.Pause();
			}
		}else if(lerpID == "ClimbDown"){
			mClimbPosFrom = mClimbPosTo;
			
			mAnimLadderClimb = PlayerAnim.LadderClimb.Idle;
			mState = ClimbState.Idle;
			
			// Stop climb audio.
			if(mPlayer.audio.isPlaying && mPlayer.audio.clip == mPlayer.ClimbSFX){
				mPlayer.audio.Pause();
			}
		}
	}
	
	public override int GetState()
	{
		return (int)Player.State.LadderClimb;
	}
	
	protected void FinishExit()
	{
		mPlayer.IgnoreCollisions(false);
		mPlayer.CameraPlayer.ResetOriginDirForAction();
		mPlayer.CameraPlayer.ClampVertAngle = false;
		mPlayer.SetNearLadderObject(false, null, null);
		mPlayer.Animator.CrossFade(PlayerAnim.IDLE, 0.5f);
		mPlayer.SetState(Player.State.Stand);
		// Play exit ladder audio.
		if(mPlayer.ClimbExitSFX){
			// The exit sound plays at the last settled position. After an action-button exit
			// during a climb, this is the step the climb started from.
			AudioSource.PlayClipAtPoint(mPlayer.ClimbExitSFX, mClimbPosFrom);
		}
	}
}

/*
 * Hangs the player from a ledge, lets them shimmy along one edge, and pulls them up onto it. Hang,
 * exit and shimmy positions are kept in the ledge object's local space and converted back every
 * check, so the player follows a moving ledge. Each check also recomputes the action transform on
 * the chosen edge and drops the player if it fails. ClimbState runs Enter to Idle via
 * "LedgeEnter", Idle to Shimmy and back via "LedgeShimmy", Idle to Up on forward input when
 * FindExitPosition finds room, and Up to Exit late in the pull-up animation. When "LedgeExit"
 * finishes, FinishExit restores camera and collisions and switches to Stand.
 */
using UnityEngine;

public class PlayerStateLedgeClimb : PlayerStateTranslation
{
	protected enum ClimbState
	{
		None = 0,
		Enter,
		Idle,
		Shimmy,
		Up,
		Exit,
	};
	
	protected ClimbState mState;
	
	protected bool mResetCameraOrigin;
	protected float mEnterTime;
	/// <summary>
	/// This probe is refilled by FindExitPosition and drawn by OnDrawGizmos.
	/// </summary>
	public MultiRay mRayExit = new MultiRay(5);
	
	protected Vector3 mLocalClimbPos = Vector3.zero;
	protected Vector3 mLocalExitPos = Vector3.zero;
	protected Vector3 mLocalShimmyTo = Vector3.zero;
	/// <summary>
	/// Stays -1 until OnDidStart stores the edge chosen on the ledge. Later checks pass it back to
	/// the ledge object.
	/// </summary>
	protected int mEdgeIndex = -1;
	
	public PlayerStateLedgeClimb(Actor actor) : base(actor)
	{
	}
	
	public override void OnDidStart()
	{
		base.OnDidStart();
		
		LedgeObject ledgeObject = mPlayer.LedgeObject;
		
		// :: Compute local hang pos based to LedgeObject
		ledgeObject.ComputeActionTransformOnAll(mPlayer.LedgeTrigger, mPlayer.transform.position, out mEdgeIndex);
		mPlayer.CurActionTransform.CopyFromTransform(ledgeObject.ActionTransform);
		// The hang point is stored in ledge-local space so TransformPoint can recover it after the
		// ledge moves.
		mLocalClimbPos = ledgeObject.transform.InverseTransformPoint(mPlayer.CurActionTransform.Position);
		
		mPlayer.rigidbody.velocity = Vector3.zero;
		mPlayer.IgnoreCollisions(true);
		
		Vector3 forwardAction = mPlayer.CurActionTransform.Forward;
		// Raising y to 0.6 before normalising tilts the camera origin upward. For example, forward
		// (0,0,1) becomes about (0,0.51,0.86).
		forwardAction.y = 0.6f;
		forwardAction.Normalize();
		mPlayer.CameraPlayer.SetupOriginDirForAction(forwardAction, false);
		mPlayer.CameraPlayer.ClampVertAngle = true;
		// Heavy smoothing applies while hanging. FinishExit puts the coefficient back to 1.0.
		mPlayer.CameraPlayer.OriginSmootherCoef = 0.01f;
		mResetCameraOrigin = false;
		
		if(mPlayer.LedgeGrabSFX){
			AudioSource.PlayClipAtPoint(mPlayer.LedgeGrabSFX, mPlayer.transform.position, 0.45f);
		}
			
		mAnimLedgeClimb = PlayerAnim.LedgeClimb.Catch;
		mPlayer.Animator.CrossFade(PlayerAnim.LEDGE_CLIMB_CATCH, 0.2f);
		
		Vector3 posFrom = mPlayer.transform.position;
		Vector3 posTo = mPlayer.CurActionTransform.Position;
		Lerp("LedgeEnter", 0.1f, posFrom, posTo,
			Quaternion.LookRotation(mPlayer.Direction),
			Quaternion.LookRotation(mPlayer.CurActionTransform.Forward), TweenType.Linear);
		
		// Pulling up is refused for one second after grabbing. The timer counts down only in Idle.
		mEnterTime = 1.0f;
		mState = ClimbState.Enter;
	}
	
	public override void OnWillEnd()
	{
		base.OnWillEnd();
		
		mAnimLedgeClimb = PlayerAnim.LedgeClimb.None;
		
		// Cleanup climb audio.
		{
			mPlayer.audio.loop = false;
			mPlayer.audio.Stop();
			mPlayer.audio.clip = null;
		}
	}
	
	public override void OnAnimDidChange(int animFrom, int animTo)
	{
		base.OnAnimDidChange(animFrom, animTo);
		
		if(animTo == PlayerAnim.LEDGE_CLIMB_UP){
			// Entering the pull-up animation places the player 0.25 units short of the exit point.
			// The mesh is updated immediately so it does not lag a frame.
			mPlayer.transform.position = GetWorldExitPos() - mPlayer.CurActionTransform.Forward * 0.25f;
			OnUpdateMesh();
		}
	}
	
	public override void OnStateCheck()
	{
		base.OnStateCheck();
		
		// Real time update for ledge object.
		bool found = false;
		LedgeObject ledgeObject = mPlayer.LedgeObject;
		if(ledgeObject){
			// The stored local hang point is re-derived in world space and re-projected onto the
			// same edge every check.
			Vector3 posEdgeLocalToWorld = ledgeObject.transform.TransformPoint(mLocalClimbPos);
			found = ledgeObject.ComputeActionTransformOnEdge(mEdgeIndex, posEdgeLocalToWorld);
			mPlayer.CurActionTransform.CopyFromTransform(ledgeObject.ActionTransform);
		}
		
		// :: Check validation
		LedgeObject.EdgeInfo edgeInfo = ledgeObject ? ledgeObject.GetEdgeInfo(mEdgeIndex) : null;
		bool badState = false;
		if(!found){
			Debug.Log("Edge is invalid!");
			badState = true;
		}else if(ledgeObject == null){
			Debug.Log("Lost ledge object!");
			badState = true;
		}else if(edgeInfo == null){
			Debug.Log("Lost edgeInfo!");
			badState = true;
		}
		
		// :: Check ending condition
		if((InputController.GetButtonDown(InputController.Button.Action) && mState == ClimbState.Idle)
			|| (badState && mState != ClimbState.Up)){
			mAnimLedgeClimb = PlayerAnim.LedgeClimb.None;
			mPlayer.StartLedgeExitTimer();
			FinishExit();
			return;
		}
		
		// :: Process climbing states
		if(mState == ClimbState.Enter){
			// During Enter, the tween target is replaced each check so the grab follows the edge
			// as it moves.
			mPositionTo = mPlayer.CurActionTransform.Position;
			mRotationTo = mPlayer.CurActionTransform.Rotation;
		}else if(mState == ClimbState.Idle){
			Vector3 exitPos;
			if(mEnterTime > 0){
				mEnterTime -= Time.deltaTime;
				if(mEnterTime < 0){
					mEnterTime = 0.0f;
				}
			}
			// The exit position is searched every idle check, even without input, and stored
			// ledge-local for the Up and Exit phases.
			bool canUp = FindExitPosition(out exitPos);
			
			if(ledgeObject){
				mLocalExitPos = ledgeObject.transform.InverseTransformPoint(exitPos);
			}
			
			bool handled = false;
			
			// Pulling up needs room above, the entry delay elapsed and a ledge not marked
			// HangOnly. Then forward input above 0.1 starts the animation with no crossfade.
			if(canUp && CanClimbUp()){
				if(mPlayer.InpDirection.z > 0.1f){					
					mAnimLedgeClimb = PlayerAnim.LedgeClimb.Up;
					mPlayer.Animator.CrossFade(PlayerAnim.LEDGE_CLIMB_UP, 0);
					
					// Play pulling up audio.
					if(mPlayer.LedgePullSFX){
						AudioSource.PlayClipAtPoint(mPlayer.LedgePullSFX, mPlayer.transform.position, 0.45f);
					}
					
					mState = ClimbState.Up;
					handled = true;
				}
			}
			
			if(!handled && ledgeObject){
				if(mPlayer.InpDirection.x > 0.1f || mPlayer.InpDirection.x < -0.1f){
					// Each shimmy aims 0.6 units along the edge's foot direction from From to To.
					// Right input moves toward To and left input toward From.
					float divisionWidth = 0.6f;
					
					Vector3 dir = edgeInfo.FootInfo.To - edgeInfo.FootInfo.From;
					dir.Normalize();
					Vector3 dirLocal = ledgeObject.transform.InverseTransformDirection(dir);
					Vector3 shimmyTo;
					if(mPlayer.InpDirection.x > 0.1f){
						shimmyTo = mLocalClimbPos + dirLocal * divisionWidth;
					}else{
						shimmyTo = mLocalClimbPos - dirLocal * divisionWidth;
					}
					
					// Both ends are clamped onto the edge. At the edge's end the clamped points
					// nearly coincide, and a distance of 0.1 or less keeps the player idle.
					Vector3 clampClimbPos = ledgeObject.FindPosOnEdge(edgeInfo,
						ledgeObject.transform.TransformPoint(mLocalClimbPos));
					Vector3 clampShimmyPos = ledgeObject.FindPosOnEdge(edgeInfo,
						ledgeObject.transform.TransformPoint(shimmyTo));
					
					mLocalShimmyTo = ledgeObject.transform.InverseTransformPoint(clampShimmyPos);
					
					float dist = (clampShimmyPos - clampClimbPos).magnitude;
					
					if(dist > 0.1f){
						// The time is 1.5 seconds per 0.6 units. A full step takes 1.5 seconds,
						// while a step clamped to 0.3 takes 0.75.
						float duration = dist / divisionWidth * 1.5f;
						
						Lerp("LedgeShimmy", duration, clampClimbPos, clampShimmyPos,
							Quaternion.LookRotation(mPlayer.CurActionTransform.Forward),
							Quaternion.LookRotation(mPlayer.CurActionTransform.Forward), TweenType.Linear);
						Debug.Log("Shim");
						if(mPlayer.InpDirection.x > 0.1f){
							mAnimLedgeClimb = PlayerAnim.LedgeClimb.Right;
						}else{
							mAnimLedgeClimb = PlayerAnim.LedgeClimb.Left;
						}
						mState = ClimbState.Shimmy;
					}else{
						Debug.Log("No more space to shimmy!");
						mAnimLedgeClimb = PlayerAnim.LedgeClimb.Idle;
					}
					// Marking the input as handled even when blocked keeps the idle fallback below
					// from running twice.
					handled = true;
				}
			}
			
			// Only an exact zero resets to idle. Small input between -0.1 and 0.1 leaves the
			// current animation value unchanged.
			if(!handled && mPlayer.InpDirection.x == 0.0f){
				mAnimLedgeClimb = PlayerAnim.LedgeClimb.Idle;
			}
			
			// While idle, the player is snapped to the live action transform each check and the
			// camera keeps its upward tilt.
			mPlayer.transform.position = mPlayer.CurActionTransform.Position;
			mPlayer.transform.rotation = mPlayer.CurActionTransform.Rotation;
			Vector3 dirAction = mPlayer.CurActionTransform.Forward;
			dirAction.y = 0.6f;
			dirAction.Normalize();
			mPlayer.CameraPlayer.UpdateOriginDir(dirAction, false);
		}else if(mState == ClimbState.Shimmy){
			// The shimmy endpoints are recomputed from local positions each check, so the tween
			// tracks a moving ledge.
			mPositionFrom = ledgeObject.transform.TransformPoint(mLocalClimbPos);
			mPositionTo = ledgeObject.transform.TransformPoint(mLocalShimmyTo);
			
			mRotationFrom = mPlayer.CurActionTransform.Rotation;
			mRotationTo = mPlayer.CurActionTransform.Rotation;
		}else if(mState == ClimbState.Up){
			if(mPlayer.CurAnimState.nameHash == PlayerAnim.LEDGE_CLIMB_UP){
				// The camera stays tilted for the first quarter of the pull-up and then levels out
				// to the ledge forward.
				if(mPlayer.CurAnimState.normalizedTime > 0.25f){
					Vector3 dirAction = mPlayer.CurActionTransform.Forward;
					mPlayer.CameraPlayer.UpdateOriginDir(dirAction, false);
				}else{
					Vector3 dirAction = mPlayer.CurActionTransform.Forward;
					dirAction.y = 0.6f;
					dirAction.Normalize();
					mPlayer.CameraPlayer.UpdateOriginDir(dirAction, false);
				}
				
				// Past 90% of the animation, a 0.5-second eased tween moves the player the
				// remaining 0.25 units onto the exit point.
				if(mPlayer.CurAnimState.normalizedTime > 0.9f){
					mAnimLedgeClimb = PlayerAnim.LedgeClimb.None;
					
					Vector3 exitPosFrom = mPlayer.transform.position;
					Vector3 exitPosTo = GetWorldExitPos();
					Lerp("LedgeExit", 0.5f, exitPosFrom, exitPosTo,
						Quaternion.LookRotation(mPlayer.transform.forward),
						Quaternion.LookRotation(mPlayer.transform.forward), TweenType.EaseInOut);
						
					mState = ClimbState.Exit;
				}else{
					mPlayer.transform.position = GetWorldExitPos() - mPlayer.CurActionTransform.Forward * 0.25f;
					mPlayer.transform.rotation = mPlayer.CurActionTransform.Rotation;
				}
			}
		}else if(mState == ClimbState.Exit){
			// During Exit, the tween target keeps following the exit point in case the ledge
			// moves.
			mPositionTo = GetWorldExitPos();
			mRotationTo = mPlayer.CurActionTransform.Rotation;
			
			Vector3 dirAction = mPlayer.CurActionTransform.Forward;
			mPlayer.CameraPlayer.UpdateOriginDir(dirAction, false);
		}
	}
	
	public override void OnUpdateMesh()
	{
		base.OnUpdateMesh();
		mPlayer.BodyMesh.transform.position = mPlayer.transform.position;
		
		Quaternion rotT = Quaternion.LookRotation(mPlayer.transform.forward);
		mPlayer.BodyMesh.transform.rotation = rotT;
	}
	
	protected override void OnLerpDidFinish(string lerpID)
	{
		base.OnLerpDidFinish(lerpID);
		if(lerpID == "LedgeEnter"){
			mAnimLedgeClimb = PlayerAnim.LedgeClimb.Idle;
			mState = ClimbState.Idle;
		}else if(lerpID == "LedgeShimmy"){
			mLocalClimbPos = mLocalShimmyTo;
			mState = ClimbState.Idle;
		}else if(lerpID == "LedgeExit"){
			FinishExit();
		}
	}
	
	public override void OnDrawGizmos()
	{
		base.OnDrawGizmos();
		mRayExit.DrawGizmos();
		
		// Exit pos
		Gizmos.color = Color.blue;
		Gizmos.DrawWireSphere(GetWorldExitPos(), 0.05f);
		
		// Hang pos
		Vector3 hangPos = mPlayer.LedgeObject.transform.TransformPoint(mLocalClimbPos);
		Gizmos.color = Color.cyan;
		Gizmos.DrawWireSphere(hangPos, 0.05f);
		
		// Shimmy to pos
		hangPos = mPlayer.LedgeObject.transform.TransformPoint(mLocalShimmyTo);
		Gizmos.color = Color.magenta;
		Gizmos.DrawWireSphere(hangPos, 0.05f);
	}
	
	public override int GetState()
	{
		return (int)Player.State.LedgeClimb;
	}
	
	protected void FinishExit()
	{
		mPlayer.IgnoreCollisions(false);
		
		// The camera origin is reset only when it is still tilted, that is, when its y is
		// non-zero.
		if(mPlayer.CameraPlayer.OriginDir.y != 0){
			mPlayer.CameraPlayer.ResetOriginDirForAction();
		}
		mPlayer.CameraPlayer.ClampVertAngle = false;
		mPlayer.CameraPlayer.OriginSmootherCoef = 1.0f;
		mAnimLedgeClimb = PlayerAnim.LedgeClimb.None;
		mPlayer.SetState(Player.State.Stand);
	}
	
	public bool FindExitPosition(out Vector3 exitPos)
	{
		exitPos = Vector3.zero;
		
		// Three probes are queued: one up from just behind the hang point, one sphere forward
		// along the ledge top ending at localPos, and one sphere down through a standing-height
		// column 0.25 units in front.
		mRayExit.SetStep(mPlayer.CurActionTransform.Position - mPlayer.CurActionTransform.Forward * 0.1f, Vector3.up, LedgeObject.HEIGHT_OFFSET + 0.5f);
		float posDist = 0.25f;
		Vector3 localPos = mPlayer.CurActionTransform.Position
			+ mPlayer.CurActionTransform.Forward * posDist + Vector3.up * (LedgeObject.HEIGHT_OFFSET + 0.1f);
		Vector3 topPos = localPos + Vector3.up * mPlayer.OriCollHeight;
		mRayExit.SetSphereStep(localPos + Vector3.up * mPlayer.CapsuleColl.radius
			- mPlayer.CurActionTransform.Forward * 0.75f, mPlayer.CapsuleColl.radius, mPlayer.CurActionTransform.Forward, 0.75f);
		mRayExit.SetSphereStep(topPos + Vector3.down * mPlayer.CapsuleColl.radius,
			mPlayer.CapsuleColl.radius, Vector3.down, mPlayer.OriCollHeight - mPlayer.CapsuleColl.radius * 2.0f);
		
		int mask = Actor.LAYER_DEFAULT | Actor.LAYER_SOLID;
		// Any hit reported by the probes means there is no room, so no exit is offered.
		if(mRayExit.Cast(mask)){
			return false;
		}

		RaycastHit hitInfo;
		// A ray down from the top of the standing column, reaching 0.25 units below its base,
		// supplies the floor point used as the exit position.
		if(Physics.Raycast(topPos, Vector3.down, out hitInfo, mPlayer.OriCollHeight + 0.25f, mask)){
			exitPos = hitInfo.point;
			return true;
		}
		
		return false;
	}
	
	protected Vector3 GetWorldExitPos()
	{
		if(mPlayer.LedgeObject){
			return mPlayer.LedgeObject.transform.TransformPoint(mLocalExitPos);
		}
		// Without a ledge the exit position falls back to the world origin.
		return Vector3.zero;
	}
	
	protected bool CanClimbUp()
	{
		// The pull-up is refused while the entry delay is still counting down or the ledge is
		// marked HangOnly.
		if(mEnterTime > 0){
			return false;
		}
		if(mPlayer.LedgeObject && mPlayer.LedgeObject.HangOnly){
			return false;
		}
		return true;
	}
}

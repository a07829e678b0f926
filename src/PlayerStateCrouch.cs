/*
 * Runs the player's crouched and crawling state. On start it shrinks the collider and plays the
 * crouch sound. On end it restores the standing height, clears the audio source and plays the
 * sound again. Each state check lets the player stand only when there is headroom, and fades a
 * looping crawl clip with speed. Each animation check picks the crawl, idle or crawl-idle pose
 * from speed and overhead clearance.
 */
using UnityEngine;

public class PlayerStateCrouch : PlayerStateMotion
{
	public PlayerStateCrouch(Actor actor) : base(actor)
	{
	}
	
	public override void OnDidStart()
	{
		base.OnDidStart();
		
		// OnAnimDidChange later switches the height between crouch and crawl values as the
		// animation changes.
		mPlayer.SetColliderHeight(mPlayer.CrouchCollHeight);
		if(mPlayer.CrouchSFX){
			AudioSource.PlayClipAtPoint(mPlayer.CrouchSFX, mPlayer.transform.position, 0.45f);
		}
	}
	
	public override void OnWillEnd()
	{
		base.OnWillEnd();
		
		mAnimCrouch = PlayerAnim.Crouch.None;

		// The audio source is cleared here so the looping crawl clip started in OnStateCheck does
		// not carry into the next state.
		mPlayer.SetColliderHeight(mPlayer.OriCollHeight);
		
		mPlayer.audio.loop = false;
		mPlayer.audio.Stop();
		mPlayer.audio.clip = null;
		
		if(mPlayer.CrouchSFX){
			AudioSource.PlayClipAtPoint(mPlayer.CrouchSFX, mPlayer.transform.position, 0.45f);
		}
	}
	
	public override void OnAnimDidChange(int animFrom, int animTo)
	{
		base.OnAnimDidChange(animFrom, animTo);
		
		// The collider height follows the animation actually entered, so it changes only once
		// CROUCH_IDLE or CRAWL begins.
		if(animTo == PlayerAnim.CROUCH_IDLE){
			mPlayer.SetColliderHeight(mPlayer.CrouchCollHeight);
		}else if(animTo == PlayerAnim.CRAWL){
			mPlayer.SetColliderHeight(mPlayer.CrawlCollHeight);
		}
	}
	
	public override void OnStateCheck()
	{
		base.OnStateCheck();
		
		RaycastHit hitInfo;
		int mask = Actor.LAYER_DEFAULT | Actor.LAYER_SOLID;
		// The crouch button is honoured only if nothing on the default or solid layers lies within
		// the full standing height above the player. Under a low ceiling it is ignored.
		if(!Physics.Raycast(mPlayer.transform.position, Vector3.up, out hitInfo, mPlayer.OriCollHeight, mask)){
			if(InputController.GetButtonDown(InputController.Button.Crouch)){
				// This uses the same 0.1 speed threshold as IsCrawling.
				if(mCurrentSpeed > 0.1f){
					mPlayer.SetState(Player.State.Move);
				}else{
					mPlayer.SetState(Player.State.Stand);
				}
			}
		}
		
		// Handle crawl audio.
		if(mPlayer.InpMag > 0){
			if(!mPlayer.audio.isPlaying || mPlayer.audio.clip != mPlayer.CrawlSFX){
				// The clip starts silent and is faded in by the volume lerp at the end of this
				// method.
				mPlayer.audio.volume = 0;
				mPlayer.audio.clip = mPlayer.CrawlSFX;
				mPlayer.audio.loop = true;
				mPlayer.audio.Play();
			}
		}else{
			if(mPlayer.audio.isPlaying && mPlayer.audio.clip == mPlayer.CrawlSFX){
				mPlayer.audio.Pause();
			}
		}
		
		// With mSpeedCoef 1 the target volume is 0.5. At 60 fps the lerp factor is about 0.17, so
		// volume climbs toward 0.5 over a few frames. Pitch then follows as 0.25 plus volume,
		// ranging 0.25 to 0.75.
		float targetVolume = mSpeedCoef * 0.5f;
		mPlayer.audio.volume = Mathf.Lerp(mPlayer.audio.volume, targetVolume, Time.deltaTime * 10);
		mPlayer.audio.pitch = 0.25f + mPlayer.audio.volume;
	}
	
	public override void OnAnimCheck()
	{
		base.OnAnimCheck();
		
		bool isCrawling = IsCrawling();
		
		if(isCrawling == true){
			mAnimCrouch = PlayerAnim.Crouch.Crawl;
		}else{
			RaycastHit hitInfo;
			int mask = Actor.LAYER_DEFAULT | Actor.LAYER_SOLID;
			// A stationary player casts only the crouch height. A hit means there is too little
			// room even to crouch, so the crawl-idle pose is used.
			if(!Physics.Raycast(mPlayer.transform.position, Vector3.up, out hitInfo, mPlayer.CrouchCollHeight, mask)){
				mAnimCrouch = PlayerAnim.Crouch.Idle;
			}else{
				mAnimCrouch = PlayerAnim.Crouch.CrawlIdle;
			}
		}
	}
	
	public override void OnUpdateMesh()
	{
		Vector3 dirForward = mPlayer.CameraPlayer.transform.forward;
		dirForward.y = 0;
		dirForward.Normalize();
	
		// The body mesh sits 0.5 units behind the collider along the camera's flattened forward
		// and faces that way, regardless of the player's own rotation.
		Vector3 meshPos = mPlayer.transform.position - dirForward * 0.5f;
		mPlayer.BodyMesh.transform.position = meshPos;
		
		Quaternion rotT = Quaternion.LookRotation(dirForward);
		mPlayer.BodyMesh.transform.rotation = rotT;
	}
	
	public override int GetState()
	{
		return (int)Player.State.Crouch;
	}
	
	protected override float GetSpeedMax()
	{
		return mPlayer.CrawlSpeedMax;
	}
	
	protected override bool CanJump()
	{
		return false;
	}
	
	protected bool IsCrawling()
	{
		if(mCurrentSpeed > 0.1f){
			return true;
		}
		return false;
	}
}

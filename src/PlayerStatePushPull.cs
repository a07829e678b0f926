/*
 * Moves the player together with a grabbed MovableObject. The base class eases the player's
 * velocity. This class eases a second, separate velocity for the object the same way, using
 * PushPullSpeedMax as the cap, and FixedUpdate applies both. A looping crawl sound fades in. Push
 * or pull animation flags follow whether the player is moving away from the camera, and the body
 * mesh always faces the object.
 */
using UnityEngine;

public class PlayerStatePushPull : PlayerStateMotion {

    /// <summary>
    /// Static easing values for the object, kept apart from the player's mTargetVel and mVelChange.
    /// </summary>
    protected static Vector3 mMoveTargetVel = Vector3.zero;
    protected static Vector3 mMoveVelChange = Vector3.zero;

    public PlayerStatePushPull(Actor actor) : base(actor) {

    }
    public override void OnDidStart() {
        base.OnDidStart();

        mAnimFlag |= ANIM_FLAG__BOOL_PUSH_PULL;

        mPlayer.MovableObject.PlayerLockEnter();

        if (mPlayer.CrouchSFX) {
            AudioSource.PlayClipAtPoint(mPlayer.CrouchSFX, mPlayer.transform.position);
        }
    }
    public override void OnWillEnd() {
        base.OnWillEnd();

        mAnimFlag &= ~ANIM_FLAG__BOOL_PUSH_PULL;
        mAnimFlag &= ~ANIM_FLAG__BOOL_PUSH;
        mAnimFlag &= ~ANIM_FLAG__BOOL_PULL;

        mPlayer.audio.loop = false;
        mPlayer.audio.Stop();
        mPlayer.audio.clip = null;
    }

    public override void OnStateCheck() {
        base.OnStateCheck();

        if (mPlayer.InpMag > 0) {
            if (!mPlayer.audio.isPlaying || mPlayer.audio.clip != mPlayer.CrawlSFX) {
                // A new loop starts silent, so the Lerp below fades it in.
                mPlayer.audio.volume = 0;
                mPlayer.audio.clip = mPlayer.CrawlSFX;
                mPlayer.audio.loop = true;
                mPlayer.audio.Play();
            }
        }
        else {
            if (mPlayer.audio.isPlaying && mPlayer.audio.clip == mPlayer.CrawlSFX) {
                mPlayer.audio.Pause();
            }
        }

        float soundVol = 0.5f;
        // Eases volume toward 0.5 at rate 10 per second, and pitch stays 0.25 above the volume.
        mPlayer.audio.volume = Mathf.Lerp(mPlayer.audio.volume, soundVol, Time.deltaTime * 10);
        mPlayer.audio.pitch = 0.25f + mPlayer.audio.volume;
    }
    public override void OnUpdateVelocity() {
        base.OnUpdateVelocity();

        float speedMax = GetSpeedMax();

        Vector3 targetVel = mPlayer.Direction * mPlayer.InpMag * speedMax;
        targetVel = Vector3.ClampMagnitude(targetVel, speedMax);

        mMoveTargetVel = Vector3.Lerp(mMoveTargetVel, targetVel, Time.deltaTime * mPlayer.Acceleration);

        // Compared with the object's current rigidbody velocity, so only the missing part is
        // added.
        mMoveVelChange = mMoveTargetVel - mPlayer.MovableObject.rigidbody.velocity;
        mMoveVelChange.x = Mathf.Clamp(mMoveVelChange.x, -speedMax, speedMax);
        mMoveVelChange.z = Mathf.Clamp(mMoveVelChange.z, -speedMax, speedMax);
        mMoveVelChange.y = 0;
    }
    public override void OnUpdateMesh() {
        // The mesh follows tightly (factor 100), and its rotation snaps to face the object with no
        // easing.
        mPlayer.BodyMesh.transform.position = Vector3.Lerp(mPlayer.BodyMesh.transform.position, mPlayer.transform.position, Time.deltaTime * 100);

        Vector3 dir = mPlayer.MovableObject.transform.position - mPlayer.transform.position;
        dir.y = 0;
        dir.Normalize();

        Quaternion meshRot = Quaternion.LookRotation(dir);

        mPlayer.BodyMesh.transform.rotation = meshRot;
    }
        
    public override void OnAnimCheck() {
        base.OnAnimCheck();

        if (mPlayer.InpMag > 0) { // Moving
            // Moving away from the camera, as set in the base class by BACK_ANGLE, shows pull;
            // otherwise push.
            if (mIsWalkingBack) {
                mAnimFlag &= ~PlayerState.ANIM_FLAG__BOOL_PUSH;
                mAnimFlag |= PlayerState.ANIM_FLAG__BOOL_PULL;
            }
            else {
                mAnimFlag |= PlayerState.ANIM_FLAG__BOOL_PUSH;
                mAnimFlag &= ~PlayerState.ANIM_FLAG__BOOL_PULL;
            }
        }
        else {
            mAnimFlag &= ~PlayerState.ANIM_FLAG__BOOL_PUSH;
            mAnimFlag &= ~PlayerState.ANIM_FLAG__BOOL_PULL;
        }
    }
    /// <summary>
    /// Replaces the base step entirely. The forces apply whether or not the player is grounded,
    /// with no platform carry and no queued jump.
    /// </summary>
    public override void FixedUpdate() {
        mPlayer.rigidbody.AddForce(mVelChange, ForceMode.VelocityChange);
        mPlayer.MovableObject.rigidbody.AddForce(mMoveVelChange, ForceMode.VelocityChange);

        mPlayer.rigidbody.AddForce(mPlayer.Gravity * mPlayer.rigidbody.mass);

        Quaternion res;
        Vector3 dirToPush = mPlayer.CameraPlayer.transform.forward;
        dirToPush.y = 0;
        dirToPush.Normalize();
        // Turns the player toward the flattened camera heading at up to 90 degrees per second.
        res = Quaternion.RotateTowards(mPlayer.transform.rotation, Quaternion.LookRotation(dirToPush), Time.deltaTime * 90);
        
        mPlayer.rigidbody.MoveRotation(res);
    }

    public override int GetState() {
        return (int)Player.State.PushPull;
    }
    protected override float GetSpeedMax() {
        return mPlayer.PushPullSpeedMax;
    }
}

/*
 * Walking and running state. Each frame OnStateCheck picks a follow-up state and drives a looping
 * footstep sound from the speed coefficient. OnAnimCheck chooses walk or run flags and a
 * hand-hover pose for a usable object the player looks at, and the mesh turns toward that object
 * while it can be used. The speed cap, velocity and jump logic come from the base motion class.
 */
using UnityEngine;

public class PlayerStateMove : PlayerStateMotion {

    public PlayerStateMove(Actor actor) : base(actor) {

    }
    public override void OnWillEnd() {
        base.OnWillEnd();

        // Clears this state's animation flags so the next state does not inherit a walk or run
        // pose.
        mAnimFlag &= ~PlayerState.ANIM_FLAG__BOOL_WALK;
        mAnimFlag &= ~PlayerState.ANIM_FLAG__BOOL_RUN;
        mAnimHandHover = PlayerAnim.HandHover.None;

        mPlayer.audio.loop = false;
        mPlayer.audio.Stop();
        mPlayer.audio.clip = null;
    }

    public override void OnStateCheck() {
        base.OnStateCheck();

        // Checked in priority order and only one switch per call: crouch, then stop to Stand, then
        // ladder, then ledge.
        if (mPlayer.CanCrouch() && InputController.GetButtonDown(InputController.Button.Crouch)) {
            mPlayer.SetState(Player.State.Crouch);
        }
        else if (mPlayer.InpMag == 0.0f) {
            mPlayer.SetState(Player.State.Stand);
        }
        else if (mPlayer.CanLadderClimb() && mPlayer.CanEnterLadder(mPlayer.LadderObject)) {
            mPlayer.SetState(Player.State.LadderClimb);
        }
        else if (mPlayer.CanLedgeClimb() && mPlayer.CanEnterLedge(mPlayer.LedgeObject)) {
            mPlayer.SetState(Player.State.LedgeClimb);
        }

        if (mPlayer.InpMag > 0) {
            // Restarts the clip only if it is stopped or another clip is set. A paused footstep
            // loop resumes from where it stopped.
            if (!mPlayer.audio.isPlaying || mPlayer.audio.clip != mPlayer.FootstepSFX) {
                mPlayer.audio.clip = mPlayer.FootstepSFX;
                mPlayer.audio.loop = true;
                mPlayer.audio.Play();
            }
        }
        else {
            if (mPlayer.audio.isPlaying && mPlayer.audio.clip == mPlayer.FootstepSFX) {
                mPlayer.audio.Pause();
            }
        }

        // Loudness and pitch follow the speed coefficient. At coefficient 0.5, volume is 0.5 and
        // pitch is 0.75.
        mPlayer.audio.volume = mSpeedCoef;
        mPlayer.audio.pitch = 0.25f + mPlayer.audio.volume;
    }
    public override void OnAnimCheck() {
        base.OnAnimCheck();

        // Uses the eased speed, so the run pose appears only after acceleration passes
        // WalkSpeedMax.
        if (mPlayer.CanRun() && mCurrentSpeed > mPlayer.WalkSpeedMax) {
            mAnimFlag &= ~PlayerState.ANIM_FLAG__BOOL_WALK;
            mAnimFlag |= PlayerState.ANIM_FLAG__BOOL_RUN;
        }
        else {
            mAnimFlag |= PlayerState.ANIM_FLAG__BOOL_WALK;
            mAnimFlag &= ~PlayerState.ANIM_FLAG__BOOL_RUN;
        }

        mPlayer.FindLookActionObject();
        if (mPlayer.IsNearActionTrigger() && mPlayer.LookActionObject != null && mPlayer.LookActionObject.CanAction()) {
            if (mPlayer.LookActionObject.GetActionType() == ActionableObject.Type.Switch) {
                mAnimHandHover = PlayerAnim.HandHover.Switch;
            }
            else if (mPlayer.LookActionObject.GetActionType() == ActionableObject.Type.PushPull) {
                mAnimHandHover = PlayerAnim.HandHover.PushPull;
            }

            // Slower mesh turning while hovering over a usable object.
            mMeshRotSmootherTarget = 180.0f;
        }
        else {
            mAnimHandHover = PlayerAnim.HandHover.None;
            mMeshRotSmootherTarget = 360.0f;
        }
    }
    public override void OnUpdateAnim() {
        // The landing blend of 1 fades to 0 over about one second.
        if (mAnimRunLand > 0.0f) {
            mAnimRunLand -= Time.deltaTime;
            if (mAnimRunLand < 0) mAnimRunLand = 0;
        }

        base.OnUpdateAnim();
    }
    public override void OnUpdateMesh() {
        // While an object can be used, the body mesh faces it on the horizontal plane instead of
        // the movement direction.
        if (mPlayer.IsNearActionTrigger() && mPlayer.LookActionObject != null && mPlayer.LookActionObject.CanAction()) {
            mPlayer.BodyMesh.transform.position = Vector3.Lerp(mPlayer.BodyMesh.transform.position, mPlayer.transform.position, Time.deltaTime * 20);

            Quaternion meshRot;
            Vector3 dirLook = mPlayer.LookActionObject.transform.position - mPlayer.transform.position;
            dirLook.y = 0;
            dirLook.Normalize();
            meshRot = Quaternion.LookRotation(dirLook);
            mPlayer.BodyMesh.transform.rotation = Quaternion.RotateTowards(mPlayer.BodyMesh.transform.rotation, meshRot, Time.deltaTime * mMeshRotSmoother);
        }
        else {
            base.OnUpdateMesh();
        }
    }

    public override int GetState() {
        return (int)Player.State.Move;
    }
    protected override float GetSpeedMax() {
        if (mPlayer.CanRun()) {
            return mPlayer.RunSpeedMax;
        }

        return mPlayer.WalkSpeedMax;
    }
}

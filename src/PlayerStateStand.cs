/*
 * Idle state. It picks the next state from input, shows a hand-hover pose near usable objects, and
 * keeps the player's direction aligned with the camera's horizontal forward. Near a usable object
 * it replaces the base physics step so both the body and the mesh face that object.
 */
using UnityEngine;

public class PlayerStateStand : PlayerStateMotion {

    public PlayerStateStand(Actor actor) : base(actor) {

    }
    public override void OnWillEnd() {
        base.OnWillEnd();

        mAnimHandHover = PlayerAnim.HandHover.None;
    }

    public override void OnStateCheck() {
        base.OnStateCheck();

        // Priority order, one switch per call: crouch, then Move on input, then ledge.
        if (mPlayer.CanCrouch() && InputController.GetButtonDown(InputController.Button.Crouch)) {
            mPlayer.SetState(Player.State.Crouch);
        }
        else if (mPlayer.CanMove() && mPlayer.InpMag > 0) {
            mPlayer.SetState(Player.State.Move);
        }
        else if (mPlayer.CanLedgeClimb() && mPlayer.CanEnterLedge(mPlayer.LedgeObject)) {
            mPlayer.SetState(Player.State.LedgeClimb);
        }
    }
    public override void OnAnimCheck() {
        base.OnAnimCheck();
        
        mPlayer.FindLookActionObject();
        if (mPlayer.IsNearActionTrigger() && mPlayer.LookActionObject != null && mPlayer.LookActionObject.CanAction()) {
            if (mPlayer.LookActionObject.GetActionType() == ActionableObject.Type.Switch) {
                mAnimHandHover = PlayerAnim.HandHover.Switch;
            }
            else if (mPlayer.LookActionObject.GetActionType() == ActionableObject.Type.PushPull) {
                mAnimHandHover = PlayerAnim.HandHover.PushPull;
            }

            mMeshRotSmootherTarget = 180.0f;
        }
        else {
            mAnimHandHover = PlayerAnim.HandHover.None;
            mMeshRotSmootherTarget = 360.0f;
        }
    }
    public override void OnUpdateAnim() {
        if (mAnimRunLand > 0.0f) {
            // Decays 1.5 times faster than in Move, so the landing blend of 1 reaches 0 in about
            // 0.67 s.
            mAnimRunLand -= Time.deltaTime * 1.5f;
            if (mAnimRunLand < 0) mAnimRunLand = 0;
        }

        base.OnUpdateAnim();
    }
    public override void OnUpdateMesh() {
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

    public override void OnUpdateVelocity() {
        base.OnUpdateVelocity();

        Vector3 camDir = mPlayer.CameraPlayer.transform.forward;
        camDir.y = 0;
        camDir.Normalize();

        // Set after the base velocity update, so the base FixedUpdate rotates the standing player
        // to follow the camera.
        mPlayer.Direction = camDir;
    }
    public override void FixedUpdate() {
        // Near a usable object, this applies the velocity change and gravity itself. It skips the
        // platform carry and jump, and faces the object.
        if (mPlayer.IsNearActionTrigger() && mPlayer.LookActionObject != null && mPlayer.LookActionObject.CanAction()) {
            if (mVelChange.sqrMagnitude > 0) {
                mPlayer.rigidbody.AddForce(mVelChange, ForceMode.VelocityChange);
            }

            mPlayer.rigidbody.AddForce(mPlayer.Gravity * mPlayer.rigidbody.mass);

            Quaternion rot;
            Vector3 dirLook = mPlayer.LookActionObject.transform.position - mPlayer.transform.position;
            dirLook.y = 0;
            dirLook.Normalize();
            rot = Quaternion.LookRotation(dirLook);
            mPlayer.transform.rotation = rot;
        }
        else {
            base.FixedUpdate();
        }
    }

    public override int GetState() {
        return (int)Player.State.Stand;
    }

}

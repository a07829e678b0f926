/*
 * Shared ground-movement logic that turns stick input into physics forces on the player's
 * rigidbody. OnUpdateVelocity runs every frame: it eases a target velocity toward the input
 * direction, stores the needed velocity change, tracks the rigidbody platform underneath, applies
 * fall damage, and may request a jump. FixedUpdate later applies the stored change, the platform
 * carry and gravity, then performs any requested jump. Most fields are static, so every state
 * built on this class reads and writes the same velocity, jump and platform values, and these
 * carry over when the player switches between them.
 */
using UnityEngine;

public class PlayerStateMotion : PlayerState {

    protected Vector3 mLastGroundPos = Vector3.zero;
    protected Vector3 mLastGroundLocalPos = Vector3.zero;

    /// <summary>
    /// Static, so the eased velocity keeps its value when switching from Stand to Move (or back)
    /// instead of restarting from zero.
    /// </summary>
    protected static Vector3 mTargetVel = Vector3.zero;
    protected static Vector3 mVelChange = Vector3.zero;

    protected static float mCurrentSpeed = 0.0f;
    protected static float mSpeedCoef = 0.0f;

    /// <summary>
    /// Set when a jump starts or a fall is detected. Cleared by a landing collision or when the
    /// state ends.
    /// </summary>
    protected static bool mIsJumping = false;
    protected static float mHangTime = 0.0f;
    protected static bool mApplyJumpForce = false;
    protected static MultiRay mMultiRayJump = new MultiRay(3);

    /// <summary>
    /// Zero means no rigidbody ground is under the player. A changed ID marks the first frame on a
    /// new platform.
    /// </summary>
    protected static int mPlatInstanceID = 0;
    protected static Vector3 mPlatPrevVel = Vector3.zero;
    protected static Vector3 mPlatVelChange = Vector3.zero;

    /// <summary>
    /// Turn rate of the body mesh in degrees per second. It is eased toward mMeshRotSmootherTarget,
    /// which the subclasses set to 180 near usable objects and to 360 otherwise.
    /// </summary>
    protected float mMeshRotSmoother = 360.0f;
    protected float mMeshRotSmootherTarget = 360.0f;

    public PlayerStateMotion(Actor actor) : base(actor) {

    }

    public override void OnDidStart() {
        base.OnDidStart();

        // Baseline for fall height, so the first landing in this state measures from where the
        // state began.
        mLastGroundPos = mPlayer.transform.position;
    }
    public override void OnWillEnd() {
        base.OnWillEnd();

        mIsJumping = false;
    }

    public override void OnUpdateVelocity() {
        base.OnUpdateVelocity();

        Vector3 camDir = mPlayer.CameraPlayer.transform.forward;
        float degDifRot = Utils.AngleAroundAxis(mPlayer.Direction, camDir, Vector3.up);
        if (degDifRot > BACK_ANGLE || degDifRot < -BACK_ANGLE) {
            mIsWalkingBack = true;
        }
        else {
            mIsWalkingBack = false;
        }

        Vector3 prevVel = mPlayer.rigidbody.velocity;

        float speedMax = GetSpeedMax();
        // Walking away from the camera caps speed at 75%; for example, a cap of 4 becomes 3.
        if (mIsWalkingBack) speedMax *= 0.75f;
        
        Vector3 targetVel = mPlayer.Direction * mPlayer.InpMag * speedMax;
        // Keeps the cap even if InpMag goes above 1.
        targetVel = Vector3.ClampMagnitude(targetVel, speedMax);

        // Frame-rate-scaled easing. With Acceleration 10 and a 0.02 s frame, the target moves 20%
        // of the way to the input velocity each frame.
        mTargetVel = Vector3.Lerp(mTargetVel, targetVel, Time.deltaTime * mPlayer.Acceleration);

        // The change is only horizontal: y is zeroed so gravity and jumps alone drive vertical
        // motion, and each axis is clamped to ±speedMax.
        mVelChange = mTargetVel - prevVel;
        mVelChange.x = Mathf.Clamp(mVelChange.x, -speedMax, speedMax);
        mVelChange.z = Mathf.Clamp(mVelChange.z, -speedMax, speedMax);
        mVelChange.y = 0;

        mCurrentSpeed = mTargetVel.magnitude;
        // Guards against dividing by zero. With speedMax 5 and mCurrentSpeed 2.5, mSpeedCoef is
        // 0.5, the minimum CanJump accepts.
        if (speedMax > 0) {
            mSpeedCoef = mCurrentSpeed / speedMax;
        }
        else {
            mSpeedCoef = 0;
        }
        
        if (mPlayer.RayHitGround.collider && mPlayer.RayHitGround.collider.rigidbody) {
            bool firstHitOnPlatform = false;
            // The first frame on a platform sets up the camera origin from the platform's
            // flattened forward. Later frames only update it.
            if (mPlatInstanceID != mPlayer.RayHitGround.collider.gameObject.GetInstanceID()) {
                mPlatInstanceID = mPlayer.RayHitGround.collider.gameObject.GetInstanceID();
                firstHitOnPlatform = true;
            }

            Vector3 platDir = mPlayer.RayHitGround.collider.transform.rotation * Vector3.forward;
            platDir.y = 0;
            platDir.Normalize();
            if (firstHitOnPlatform) {
                mPlayer.CameraPlayer.SetupOriginDirForPlatform(platDir);
            }
            else {
                mPlayer.CameraPlayer.UpdateOriginDir(platDir, true);
            }
        }
        else {
            // Leaving rigidbody ground clears the platform tracking, so no old platform delta is
            // added in FixedUpdate.
            mPlatInstanceID = 0;
            mPlatVelChange = Vector3.zero;
            mPlatPrevVel = Vector3.zero;
        }

        if (!mPlayer.IsGrounded()) {
            mHangTime += Time.deltaTime;
            // After 3 s in the air, each update removes 1 health until the player is grounded.
            if (mHangTime >= 3.0f) {
                // Damage for falling too long
                if (!mPlayer.IsDead) {
                    mPlayer.MinusHealth(1.0f);
                }
            }

            // Falling for more than 0.5 s without jumping counts as a jump, so the landing
            // collision still plays the land animation and sound.
            if (!mIsJumping && (mHangTime > 0.5f)) {
                if (mPlayer.rigidbody.velocity.y < 0) {
                    Debug.Log("Fall");
                    mIsJumping = true;

                    if (mPlayer.CurAnimState.nameHash != PlayerAnim.ALOFT) {
                        mPlayer.Animator.CrossFade(PlayerAnim.ALOFT, 0.5f);
                    }
                }
            }
        }
        else {
            mHangTime = 0;

            Vector3 groundPos = mLastGroundPos;
            // Because mLastGroundPos is refreshed on every grounded frame, this measures the full
            // drop on landing. With Min 2, Max 10 and a drop of 6, damage is (6-2)/(10-2) = 0.5.
            float fallHeight = groundPos.y - mPlayer.transform.position.y;
            float fallHeightMin = mPlayer.MinFallHeight;
            float fallHeightMax = mPlayer.MaxFallHeight;
            if (fallHeight > fallHeightMin) {
                // Damage for falling too deep
                float hpMinus = (fallHeight - fallHeightMin) / (fallHeightMax - fallHeightMin);
                Debug.Log("Fall damage " + hpMinus);
                mPlayer.MinusHealth(hpMinus);
            }

            mLastGroundPos = mPlayer.transform.position;
        }

        if (CanJump()) {
            int mask = Actor.LAYER_DEFAULT | Actor.LAYER_SOLID;
            // The probe starts at half the capsule height above the player's position.
            Vector3 start = mPlayer.transform.position + Vector3.up * mPlayer.CapsuleColl.height * 0.5f;

            // The probe has two steps. The first goes 1.5 ahead, then 2.5 down. The second goes
            // 2.5 straight down from 0.75 ahead. A jump is queued only when Cast returns false.
            mMultiRayJump.SetStep(start, mPlayer.Direction, 1.5f);
            mMultiRayJump.AddStep(Vector3.down, 2.5f);

            start = start + mPlayer.Direction * 0.75f;
            mMultiRayJump.SetStep(start, Vector3.down, 2.5f);

            if (!mMultiRayJump.Cast(mask)) {
                mApplyJumpForce = true;
            }
        }
    }
    public override void OnUpdateAnim() {
        mMeshRotSmoother = Mathf.Lerp(mMeshRotSmoother, mMeshRotSmootherTarget, Time.fixedDeltaTime);

        base.OnUpdateAnim();
    }
    public override void OnUpdateMesh() {
        base.OnUpdateMesh();

        // The mesh trails the physics body and closes about 20 × deltaTime of the gap each frame.
        mPlayer.BodyMesh.transform.position = Vector3.Lerp(mPlayer.BodyMesh.transform.position, mPlayer.transform.position, Time.deltaTime * 20);

        Quaternion meshRot;
        // When walking back, the mesh faces opposite the movement direction, so it backs away.
        if (mIsWalkingBack) {
            meshRot = Quaternion.LookRotation(-mPlayer.Direction);
        }
        else {
            meshRot = Quaternion.LookRotation(mPlayer.Direction);
        }
        mPlayer.BodyMesh.transform.rotation = Quaternion.RotateTowards(mPlayer.BodyMesh.transform.rotation, meshRot, Time.deltaTime * mMeshRotSmoother);
    }
    public override void OnCollisionEnter(Collision collision) {
        base.OnCollisionEnter(collision);

        // Only a landing from a jump or fall takes this path. mAnimRunLand starts at 1 and is
        // decayed by the subclasses.
        if (mPlayer.IsGrounded() && mIsJumping) {
            mIsJumping = false;

            mAnimRunLand = 1.0f;
            mPlayer.Animator.CrossFade(PlayerAnim.RUN_BLEND, 0.25f);

            if (mPlayer.LandSFX) {
                AudioSource.PlayClipAtPoint(mPlayer.LandSFX, mPlayer.transform.position);
            }
        }
    }
    public override void FixedUpdate() {
        base.FixedUpdate();

        if (mPlayer.IsGrounded()) {
            if (mVelChange.sqrMagnitude > 0.0f) {
                // VelocityChange ignores mass, so the stored delta is added to the velocity as is.
                mPlayer.rigidbody.AddForce(mVelChange, ForceMode.VelocityChange);
            }

            // Ground platform velocity
            if (mPlayer.RayHitGround.collider) {
                if (mPlayer.RayHitGround.collider.rigidbody) {
                    // Only the platform's change in point velocity since the last step is added,
                    // because the player already carries the earlier platform velocity.
                    Vector3 currPointVel = mPlayer.RayHitGround.collider.rigidbody.GetPointVelocity(mPlayer.RayHitGround.point);
                    mPlatVelChange = currPointVel - mPlatPrevVel;
                    mPlatPrevVel = currPointVel;
                }
            }

            if (mPlatVelChange.sqrMagnitude > 0) {
                mPlayer.rigidbody.AddForce(mPlatVelChange, ForceMode.VelocityChange);
            }
        }

        // Custom gravity, multiplied by mass so the acceleration is the same for any mass.
        mPlayer.rigidbody.AddForce(mPlayer.Gravity * mPlayer.rigidbody.mass);
    
        Quaternion rot = Quaternion.LookRotation(mPlayer.Direction);
        mPlayer.transform.rotation = rot;
        
        // A jump queued in OnUpdateVelocity is run once here, inside the physics step.
        if (mApplyJumpForce) {
            mApplyJumpForce = false;
            Jump();
        }
    }

    public override void OnDrawGizmos() {
        base.OnDrawGizmos();

        mMultiRayJump.DrawGizmos();
    }

    protected virtual bool CanJump() {
        if (mIsJumping) {
            return false;
        }
        if (!mPlayer.IsGrounded()) {
            return false;
        }
        // A jump needs speed of at least half the cap and a heading within 50 degrees of the
        // camera's forward.
        if (mSpeedCoef < 0.5f) {
            return false;
        }

        float degDifRot = Utils.AngleAroundAxis(mPlayer.Direction, mPlayer.CameraPlayer.transform.forward, Vector3.up);
        if (degDifRot < -50.0f || degDifRot > 50.0f) {
            return false;
        }

        return true;
    }
    protected virtual void Jump() {
        mIsJumping = true;

        Vector3 jumpSet = mPlayer.Direction * mPlayer.JumpPowerForward + Vector3.up * mPlayer.JumpPowerUp;

        // The impulse scales with mCurrentSpeed, so faster movement jumps farther and higher, and
        // zero speed gives no jump.
        mPlayer.rigidbody.AddForce(jumpSet * mCurrentSpeed, ForceMode.Impulse);
        mPlayer.Animator.CrossFade(PlayerAnim.ALOFT, 0.6f);

        if (mPlayer.JumpSFX) {
            AudioSource.PlayClipAtPoint(mPlayer.JumpSFX, mPlayer.transform.position);
        }
    }
}

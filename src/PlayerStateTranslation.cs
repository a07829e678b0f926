/*
 * Scripted movement of the player between two poses. Lerp stores the start and end poses, the
 * duration and the easing, and snaps the player to the start. OnUpdateVelocity then advances time
 * each frame, interpolates position and rotation, updates Direction, and calls OnLerpDidFinish
 * with the stored ID once the end is reached.
 */
using UnityEngine;

public class PlayerStateTranslation : PlayerState {

    public enum TweenType {
        Linear,
        EaseInOut
    }

    /// <summary>
    /// Passed back to OnLerpDidFinish so a subclass can tell which move finished.
    /// </summary>
    protected string mLerpID = string.Empty;
    protected float mLerpTime = 0;
    protected float mLerpTimeMax = 0;
    protected TweenType mTweenType;

    protected Vector3 mPositionFrom = Vector3.zero;
    protected Vector3 mPositionTo = Vector3.zero;
    protected Quaternion mRotationFrom = Quaternion.identity;
    protected Quaternion mRotationTo = Quaternion.identity;

    public PlayerStateTranslation(Actor actor) : base(actor) {

    }

    public override void OnUpdateVelocity() {
        base.OnUpdateVelocity();

        if (mLerpTime < mLerpTimeMax) {
            mLerpTime += Time.deltaTime;
            // Clamped so the last frame lands exactly on the end pose and the equality check below
            // fires.
            if (mLerpTime > mLerpTimeMax) {
                mLerpTime = mLerpTimeMax;
            }

            float tweenT = 0;
            switch (mTweenType) {
                case TweenType.Linear:
                    // With a 2 s duration, 0.5 s in gives tweenT 0.25. A zero duration leaves
                    // tweenT at 0.
                    if (mLerpTimeMax > 0) {
                        tweenT = mLerpTime / mLerpTimeMax;
                    }
                    break;

                case TweenType.EaseInOut:
                    tweenT = Utils.TweenQuadEaseInOut(mLerpTime, mLerpTimeMax, 0, 1);
                    break;
            }

            mPlayer.transform.position = Vector3.Lerp(mPositionFrom, mPositionTo, tweenT);
            mPlayer.transform.rotation = Quaternion.Lerp(mRotationFrom, mRotationTo, tweenT);

            // Keeps Direction in line with the interpolated rotation.
            mPlayer.Direction = mPlayer.transform.rotation * Vector3.forward;

            if (mLerpTime == mLerpTimeMax) {
                OnLerpDidFinish(mLerpID);
            }
        }
    }

    protected virtual void OnLerpDidFinish(string lerpID) {

    }
    protected void Lerp(string lerpID, float time, Vector3 positionFrom, Vector3 positionTo, Quaternion rotationFrom, Quaternion rotationTo, TweenType tweenType = TweenType.EaseInOut) {
        mLerpID = lerpID;
        // Just below zero, so even a zero duration runs one frame and fires the finish callback.
        mLerpTime = -float.Epsilon;
        mLerpTimeMax = time;
        mPositionFrom = positionFrom;
        mPositionTo = positionTo;
        mRotationFrom = rotationFrom;
        mRotationTo = rotationTo;
        mTweenType = tweenType;

        // The player snaps to the start pose at once, before the first update.
        mPlayer.transform.position = positionFrom;
        mPlayer.transform.rotation = rotationFrom;
    }
}

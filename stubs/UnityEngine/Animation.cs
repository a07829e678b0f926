// Stand-in for the Unity engine's Animator (parameters, cross-fades between placeholder states,
// the controller's transitions on int parameters, IK goals) and legacy Animation (placeholder
// clips of a given length). Written from what the game's scripts call; not the engine's code.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum AvatarIKGoal { LeftFoot, RightFoot, LeftHand, RightHand }

	public struct AnimatorStateInfo
	{
		public int nameHash;
		public float normalizedTime;
		public float length { get { return Animator.ClipLength; } }
	}

	public class Animator : Behaviour
	{
		/// Every state plays a placeholder clip of this many seconds.
		internal const float ClipLength = 1f;
		/// Blend time of the controller's own moves: into a held state, back to the default state.
		const float RETURN_BLEND = 0.25f;

		/// The state the controller starts in and returns to, given by the host.
		public int defaultState;

		readonly Dictionary<int, float> mFloats = new Dictionary<int, float>();
		readonly Dictionary<int, int> mInts = new Dictionary<int, int>();
		readonly Dictionary<int, bool> mBools = new Dictionary<int, bool>();
		readonly Dictionary<int, KeyValuePair<int, int>> mTransitions = new Dictionary<int, KeyValuePair<int, int>>();
		readonly Dictionary<AvatarIKGoal, Vector3> mIKPositions = new Dictionary<AvatarIKGoal, Vector3>();
		readonly Dictionary<AvatarIKGoal, Quaternion> mIKRotations = new Dictionary<AvatarIKGoal, Quaternion>();
		readonly Dictionary<AvatarIKGoal, float> mIKWeights = new Dictionary<AvatarIKGoal, float>();
		readonly Dictionary<AvatarIKGoal, float> mIKRotationWeights = new Dictionary<AvatarIKGoal, float>();
		bool mInitialized;
		int mCurrent, mNext;
		float mTime, mNextTime, mBlend, mBlendDuration;

		public static int StringToHash(string name)
		{
			unchecked
			{
				int hash = (int)2166136261;
				foreach (char c in name) hash = (hash ^ c) * 16777619;
				return hash == 0 ? 1 : hash;
			}
		}

		public void SetFloat(int id, float value) { mFloats[id] = value; }
		public void SetFloat(string name, float value) { SetFloat(StringToHash(name), value); }
		public float GetFloat(int id) { float v; return mFloats.TryGetValue(id, out v) ? v : 0f; }
		public void SetInteger(int id, int value) { mInts[id] = value; }
		public void SetInteger(string name, int value) { SetInteger(StringToHash(name), value); }
		public int GetInteger(int id) { int v; return mInts.TryGetValue(id, out v) ? v : 0; }
		public int GetInteger(string name) { return GetInteger(StringToHash(name)); }
		public void SetBool(int id, bool value) { mBools[id] = value; }
		public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }

		/// Host side, as a controller asset gives it: a looping state, entered and held while the int
		/// parameter has the value.
		public void AddTransition(string state, string parameter, int value)
		{
			mTransitions[StringToHash(state)] = new KeyValuePair<int, int>(StringToHash(parameter), value);
		}

		void Init()
		{
			if (mInitialized) return;
			mInitialized = true;
			mCurrent = defaultState;
		}

		public void CrossFade(int stateNameHash, float transitionDuration)
		{
			Init();
			if (transitionDuration <= 0f)
			{
				mCurrent = stateNameHash;
				mTime = 0f;
				mNext = 0;
				return;
			}
			mNext = stateNameHash;
			mNextTime = 0f;
			mBlend = 0f;
			mBlendDuration = transitionDuration;
		}

		public bool IsInTransition(int layerIndex) { return mNext != 0; }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			Init();
			return new AnimatorStateInfo { nameHash = mCurrent, normalizedTime = mTime / ClipLength };
		}
		public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex)
		{
			return mNext == 0 ? new AnimatorStateInfo() : new AnimatorStateInfo { nameHash = mNext, normalizedTime = mNextTime / ClipLength };
		}

		public void SetIKPosition(AvatarIKGoal goal, Vector3 position) { mIKPositions[goal] = position; }
		public void SetIKRotation(AvatarIKGoal goal, Quaternion rotation) { mIKRotations[goal] = rotation; }
		public void SetIKPositionWeight(AvatarIKGoal goal, float weight) { mIKWeights[goal] = weight; }
		public void SetIKRotationWeight(AvatarIKGoal goal, float weight) { mIKRotationWeights[goal] = weight; }
		public Vector3 GetIKPosition(AvatarIKGoal goal) { Vector3 v; return mIKPositions.TryGetValue(goal, out v) ? v : Vector3.zero; }
		public Quaternion GetIKRotation(AvatarIKGoal goal) { Quaternion q; return mIKRotations.TryGetValue(goal, out q) ? q : Quaternion.identity; }
		public float GetIKPositionWeight(AvatarIKGoal goal) { float w; return mIKWeights.TryGetValue(goal, out w) ? w : 0f; }

		void Advance(float dt)
		{
			Init();
			mTime += dt;
			if (mNext != 0)
			{
				mNextTime += dt;
				mBlend += dt;
				if (mBlend >= mBlendDuration)
				{
					mCurrent = mNext;
					mTime = mNextTime;
					mNext = 0;
				}
			}
			else if (mCurrent == defaultState || mTime >= ClipLength || mTransitions.ContainsKey(mCurrent))
			{
				// No cross-fade playing: into the held state whose condition holds, else to the default.
				int state = defaultState;
				foreach (KeyValuePair<int, KeyValuePair<int, int>> t in mTransitions)
					if (GetInteger(t.Value.Key) == t.Value.Value) state = t.Key;
				if (state != mCurrent) CrossFade(state, RETURN_BLEND);
			}
		}

		/// The frame's animation pass: states advance, then OnAnimatorIK runs on the animator's object.
		internal static void UpdateAnimators(float dt)
		{
			foreach (Animator animator in World.All<Animator>())
			{
				if (!animator.enabled) continue;
				animator.Advance(dt);
				World.Message(animator.gameObject, "OnAnimatorIK", 0, true);
			}
		}
	}

	public class AnimationClip : Object
	{
		public float length = 1f;
		public AnimationClip() { }
		/// Host side: a placeholder clip.
		public AnimationClip(string name, float length) { this.name = name; this.length = length; }
	}

	public class Animation : Behaviour
	{
		public AnimationClip clip;
		readonly Dictionary<string, AnimationClip> mClips = new Dictionary<string, AnimationClip>();
		AnimationClip mPlaying;
		float mStarted;

		public void AddClip(AnimationClip clip, string newName)
		{
			mClips[newName] = clip;
			if (this.clip == null) this.clip = clip;
		}
		public AnimationClip this[string name] { get { AnimationClip c; return mClips.TryGetValue(name, out c) ? c : null; } }

		public bool Play() { return Start(clip); }
		public bool Play(string animation) { return Start(this[animation]); }
		bool Start(AnimationClip c)
		{
			if (c == null) return false;
			mPlaying = c;
			mStarted = Time.time;
			return true;
		}
		/// The name of the clip played last.
		public string playing { get { return mPlaying == null ? null : mPlaying.name; } }
		public bool isPlaying { get { return mPlaying != null && enabled && Time.time - mStarted < mPlaying.length; } }
	}
}

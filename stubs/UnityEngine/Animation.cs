// Stand-in for the Unity engine's Animator (int parameters, cross-fades between placeholder
// states, the controller's transitions on them, IK positions; float and bool parameters, IK
// rotations and weights are taken, not kept, as nothing reads them) and legacy Animation
// (placeholder clips of a given length). Written from what the game's scripts call; not the
// engine's code.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum AvatarIKGoal { RightHand }

	public struct AnimatorStateInfo
	{
		public int nameHash;
		public float normalizedTime;
	}

	public class Animator : Behaviour
	{
		/// Every state plays a placeholder clip of this many seconds.
		const float CLIP_LENGTH = 1f;
		/// Blend time of the controller's own moves: into a held state, back to the default state.
		const float RETURN_BLEND = 0.25f;

		/// The state the controller starts in and returns to, given by the host.
		public int defaultState;

		readonly Dictionary<int, int> mInts = new Dictionary<int, int>();
		readonly Dictionary<int, KeyValuePair<int, int>> mTransitions = new Dictionary<int, KeyValuePair<int, int>>();
		readonly Dictionary<AvatarIKGoal, Vector3> mIKPositions = new Dictionary<AvatarIKGoal, Vector3>();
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

		public void SetFloat(string name, float value) { }
		public void SetInteger(string name, int value) { mInts[StringToHash(name)] = value; }
		int GetInteger(int id) { int v; return mInts.TryGetValue(id, out v) ? v : 0; }
		public int GetInteger(string name) { return GetInteger(StringToHash(name)); }
		public void SetBool(string name, bool value) { }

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
			return new AnimatorStateInfo { nameHash = mCurrent, normalizedTime = mTime / CLIP_LENGTH };
		}
		public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex)
		{
			return mNext == 0 ? new AnimatorStateInfo() : new AnimatorStateInfo { nameHash = mNext, normalizedTime = mNextTime / CLIP_LENGTH };
		}

		public void SetIKPosition(AvatarIKGoal goal, Vector3 position) { mIKPositions[goal] = position; }
		public void SetIKRotation(AvatarIKGoal goal, Quaternion rotation) { }
		public void SetIKPositionWeight(AvatarIKGoal goal, float weight) { }
		public void SetIKRotationWeight(AvatarIKGoal goal, float weight) { }
		public Vector3 GetIKPosition(AvatarIKGoal goal) { Vector3 v; return mIKPositions.TryGetValue(goal, out v) ? v : Vector3.zero; }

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
			else if (mCurrent == defaultState || mTime >= CLIP_LENGTH || mTransitions.ContainsKey(mCurrent))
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

		public bool Play() { return Start(clip); }
		public bool Play(string animation) { AnimationClip c; mClips.TryGetValue(animation, out c); return Start(c); }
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

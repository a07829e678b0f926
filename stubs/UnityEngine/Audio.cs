// Stand-in for the Unity engine's sound (AudioSource state, placeholder AudioClips, the listener,
// reverb zones); nothing is heard. Written from what the game's scripts call; not the engine's code.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length = 1f;
		/// Host side: a placeholder clip.
		public AudioClip(string name, float length) { this.name = name; this.length = length; }
	}

	public static class AudioListener
	{
		public static float volume = 1f;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		bool mPlaying, mPaused;
		float mStarted, mPlayedBefore;

		public void Play()
		{
			mPlaying = true;
			mPaused = false;
			mPlayedBefore = 0f;
			mStarted = Time.time;
		}
		public void Pause()
		{
			if (!isPlaying) return;
			mPlayedBefore = time;
			mPaused = true;
		}
		public void Stop() { mPlaying = mPaused = false; }

		/// Seconds played of the clip.
		float time { get { return mPlayedBefore + (mPaused || !mPlaying ? 0f : Time.time - mStarted) * pitch; } }
		public bool isPlaying
		{
			get
			{
				if (!mPlaying || mPaused || clip == null) return false;
				return loop || time < clip.length;
			}
		}

		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { PlayClipAtPoint(clip, position, 1f); }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
		{
			GameObject go = new GameObject("One shot audio");
			go.transform.position = position;
			AudioSource source = go.AddComponent<AudioSource>();
			source.clip = clip;
			source.volume = volume;
			source.Play();
			World.Destroy(go, clip == null ? 0f : clip.length);
		}
	}

	public class AudioReverbZone : Behaviour { }
}

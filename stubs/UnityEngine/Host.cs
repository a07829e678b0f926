// Stand-in for the Unity engine: the host's side (the stand-in's own API, what the editor or
// player did: build settings, frames, devices) and the engine's static services (Time,
// Application, Input, Screen, PlayerPrefs, Debug, LayerMask, GUI, Gizmos). Written from what the
// game's scripts call; not the engine's code.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	/// The host program's controls: levels, frames, settings.
	public static class Host
	{
		/// Seconds of one rendered frame.
		public static float FrameTime = 1f / 60f;
		/// Everything logged as an error (exceptions in scripts, missing receivers).
		public static readonly List<string> Errors = new List<string>();

		/// A new world: no objects, no levels, time, devices and settings at their defaults.
		public static void Reset()
		{
			World.Reset();
			Time.Reset();
			Input.Reset();
			Physics.Reset();
			GUI.Clear();
			Gizmos.Clear();
			Errors.Clear();
			AudioListener.volume = 1f;
			SystemInfo.supportsImageEffects = true;
			RenderSettings.ambientLight = RenderSettings.fogColor = Color.black;
			Screen.width = 1280;
			Screen.height = 720;
			FrameTime = 1f / 60f;
		}

		/// Adds a level to the build settings; its builder creates the level's objects.
		public static int AddLevel(Action build)
		{
			World.mLevels.Add(build);
			return World.mLevels.Count - 1;
		}

		public static void Frame() { World.Frame(FrameTime); }

		public static void Run(float seconds)
		{
			int frames = (int)Math.Round(seconds / FrameTime);
			for (int i = 0; i < frames; i++) Frame();
		}

		/// Makes a built object a prefab asset, out of the scene, for the scripts to Instantiate.
		public static GameObject Prefab(GameObject go)
		{
			World.MakeAsset(go);
			return go;
		}

		/// Calls OnDrawGizmos on every active behaviour, as the editor's scene view does.
		public static void DrawGizmos() { World.DrawGizmos(); }
	}

	public static class Time
	{
		public static float time, deltaTime;
		public static float fixedDeltaTime = 0.02f;
		public static float timeScale = 1f;

		internal static void Reset()
		{
			time = deltaTime = 0f;
			fixedDeltaTime = 0.02f;
			timeScale = 1f;
		}
	}

	public enum RuntimePlatform { OSXEditor, OSXPlayer, LinuxPlayer }

	public static class Application
	{
		internal static int mLoadedLevel;
		public static int loadedLevel { get { return mLoadedLevel; } }
		public static bool isPlaying { get { return true; } }
		public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
		public static void LoadLevel(int index) { World.LoadLevel(index); }
	}

	public static class Screen
	{
		public static int width = 1280, height = 720;
		public static bool lockCursor;
	}

	public enum KeyCode { Space, LeftControl, Escape, Return }

	/// The devices, set by the host: held values stay until changed, a press counts as "Down" for
	/// the one frame that follows it.
	public static class Input
	{
		static readonly Dictionary<string, float> mAxes = new Dictionary<string, float>();
		static readonly HashSet<object> mHeld = new HashSet<object>();
		static readonly HashSet<object> mDown = new HashSet<object>();
		public static Vector3 mousePosition;

		internal static void Reset()
		{
			mAxes.Clear();
			mHeld.Clear();
			mDown.Clear();
			mousePosition = Vector3.zero;
		}
		internal static void EndFrame() { mDown.Clear(); }

		static void Set(object key, bool held)
		{
			if (held && !mHeld.Contains(key)) mDown.Add(key);
			if (held) mHeld.Add(key); else mHeld.Remove(key);
		}

		// host side
		public static void SetAxis(string name, float value) { mAxes[name] = value; }
		public static void SetKey(KeyCode key, bool held) { Set(key, held); }
		public static void SetMouseButton(int button, bool held) { Set(button, held); }
		/// Presses and releases within one frame: Down for the next frame.
		public static void PressKey(KeyCode key) { mDown.Add(key); }
		/// Presses and releases a named (pad) button within one frame: Down for the next frame.
		public static void PressButton(string name) { mDown.Add(name); }

		// game side
		public static float GetAxis(string name) { float v; return mAxes.TryGetValue(name, out v) ? v : 0f; }
		public static bool GetButtonDown(string name) { return mDown.Contains(name); }
		public static bool GetKeyDown(KeyCode key) { return mDown.Contains(key); }
		public static bool GetMouseButton(int button) { return mHeld.Contains(button); }
		public static bool GetMouseButtonDown(int button) { return mDown.Contains(button); }
		public static bool anyKey { get { return mHeld.Count > 0 || mDown.Count > 0; } }
	}

	/// Kept in a plain text file, a line a key: key, type letter, value (tab separated).
	public static class PlayerPrefs
	{
		/// The file's path, a setting: UNITY_PLAYERPREFS, else playerprefs.txt in the temp folder.
		public static string FilePath = Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS")
			?? Path.Combine(Path.GetTempPath(), "playerprefs.txt");

		static Dictionary<string, string> Read()
		{
			Dictionary<string, string> values = new Dictionary<string, string>();
			if (!File.Exists(FilePath)) return values;
			foreach (string line in File.ReadAllLines(FilePath))
			{
				string[] parts = line.Split('\t');
				if (parts.Length == 3) values[parts[0] + "\t" + parts[1]] = parts[2];
			}
			return values;
		}
		static void Write(string key, string type, string value)
		{
			Dictionary<string, string> values = Read();
			values[key + "\t" + type] = value.Replace("\t", " ").Replace("\n", " ");
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, string> pair in values) lines.Add(pair.Key + "\t" + pair.Value);
			File.WriteAllLines(FilePath, lines);
		}
		static string Get(string key, string type)
		{
			string v;
			return Read().TryGetValue(key + "\t" + type, out v) ? v : null;
		}

		public static void SetInt(string key, int value) { Write(key, "i", value.ToString(CultureInfo.InvariantCulture)); }
		public static int GetInt(string key) { string v = Get(key, "i"); return v == null ? 0 : int.Parse(v, CultureInfo.InvariantCulture); }
		public static void SetString(string key, string value) { Write(key, "s", value); }
		public static string GetString(string key) { return Get(key, "s") ?? ""; }
		public static void DeleteAll() { if (File.Exists(FilePath)) File.Delete(FilePath); }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogError(object message)
		{
			Host.Errors.Add("" + message);
			Console.Error.WriteLine("Error: " + message);
		}
	}

	public struct LayerMask
	{
		static string[] mLayers;

		/// Reads the layer list of ProjectSettings/TagManager.asset, looked for from the working
		/// folder and the program's folder upward.
		static string[] Layers()
		{
			if (mLayers != null) return mLayers;
			List<string> layers = new List<string>();
			string file = FindSettings(Directory.GetCurrentDirectory()) ?? FindSettings(AppContext.BaseDirectory);
			bool inLayers = false;
			foreach (string line in file == null ? new string[0] : File.ReadAllLines(file))
			{
				string trimmed = line.Trim();
				if (trimmed == "layers:") { inLayers = true; continue; }
				if (!inLayers) continue;
				if (!trimmed.StartsWith("-")) break;
				layers.Add(trimmed.Substring(1).Trim());
			}
			return mLayers = layers.ToArray();
		}
		static string FindSettings(string dir)
		{
			for (DirectoryInfo d = new DirectoryInfo(dir); d != null; d = d.Parent)
			{
				string path = Path.Combine(d.FullName, "ProjectSettings", "TagManager.asset");
				if (File.Exists(path)) return path;
			}
			return null;
		}

		public static int NameToLayer(string layerName)
		{
			string[] layers = Layers();
			for (int i = 0; i < layers.Length; i++) if (layers[i] == layerName) return i;
			return -1;
		}
	}

	public enum ScaleMode { StretchToFill }

	/// Keeps what was drawn in the current frame, so it can be read.
	public static class GUI
	{
		public class Drawn
		{
			public string kind, text;
			public Color color;
		}
		public static readonly List<Drawn> drawn = new List<Drawn>();
		public static Color color = Color.white;

		internal static void Clear() { drawn.Clear(); color = Color.white; }

		public static string TextField(Rect position, string text)
		{
			drawn.Add(new Drawn { kind = "TextField", text = text, color = color });
			return text;
		}
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode)
		{
			drawn.Add(new Drawn { kind = "DrawTexture", color = color });
		}
	}

	/// Keeps what the last Host.DrawGizmos drew, so it can be read.
	public static class Gizmos
	{
		public static Color color = Color.white;
		public static readonly List<string> drawn = new List<string>();

		internal static void Clear() { drawn.Clear(); color = Color.white; }
		static void Add(string what) { drawn.Add(what); }

		public static void DrawLine(Vector3 from, Vector3 to) { Add("Line " + from + " " + to); }
		public static void DrawRay(Vector3 from, Vector3 direction) { Add("Ray " + from + " " + direction); }
		public static void DrawSphere(Vector3 center, float radius) { Add("Sphere " + center + " " + radius); }
		public static void DrawWireSphere(Vector3 center, float radius) { Add("WireSphere " + center + " " + radius); }
		public static void DrawWireCube(Vector3 center, Vector3 size) { Add("WireCube " + center + " " + size); }
	}
}

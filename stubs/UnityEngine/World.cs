// Stand-in for the Unity engine's player loop: object registry, Awake/Start, the frame in the
// engine's order, coroutines, messages, Destroy, Instantiate and level loading. Written from what
// the game's scripts call; not the engine's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class World
	{
		internal static readonly List<GameObject> mObjects = new List<GameObject>();
		static readonly List<Component> mComponents = new List<Component>();
		static readonly List<Coroutine> mCoroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, float>> mDestroy = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<string, MethodInfo> mMethods = new Dictionary<string, MethodInfo>();
		internal static readonly List<Action> mLevels = new List<Action>();
		static int mDeferAwake;
		static bool mInFrame;
		static int mPendingLevel = -1;
		static int mFrameCount;
		static float mFixedAccum;

		internal static void Reset()
		{
			foreach (GameObject go in mObjects.ToArray()) DestroyNow(go);
			mObjects.Clear();
			mComponents.Clear();
			mCoroutines.Clear();
			mDestroy.Clear();
			mLevels.Clear();
			mDeferAwake = 0;
			mInFrame = false;
			mPendingLevel = -1;
			mFrameCount = 0;
			mFixedAccum = 0f;
		}

		internal static void Register(GameObject go) { mObjects.Add(go); }

		internal static void Added(Component c)
		{
			mComponents.Add(c);
			if (mDeferAwake == 0 && c is MonoBehaviour && c.gameObject.activeInHierarchy) Awake((MonoBehaviour)c);
		}

		internal static void AwakePending()
		{
			if (mDeferAwake > 0) return;
			foreach (Component c in mComponents.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb && !mb.mAwoken && mb.gameObject.activeInHierarchy) Awake(mb);
			}
		}

		static void Awake(MonoBehaviour mb)
		{
			mb.mAwoken = true;
			Call(mb, "Awake", null, false);
		}

		internal static IEnumerable<MonoBehaviour> Behaviours()
		{
			foreach (Component c in mComponents.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb && mb.mAwoken && mb.enabled && mb.gameObject.activeInHierarchy) yield return mb;
			}
		}

		internal static IEnumerable<T> All<T>() where T : Component
		{
			foreach (Component c in mComponents.ToArray())
			{
				if (c && c is T && c.gameObject.activeInHierarchy) yield return (T)c;
			}
		}

		static void StartPending()
		{
			foreach (MonoBehaviour mb in Behaviours())
			{
				if (mb.mStarted) continue;
				mb.mStarted = true;
				Call(mb, "Start", null, false);
			}
		}

		static void CallAll(string method)
		{
			foreach (MonoBehaviour mb in Behaviours())
			{
				if (mb.mStarted && mb) Call(mb, method, null, false);
			}
		}

		internal static Object FindObjectOfType(Type type)
		{
			foreach (Component c in mComponents) if (c && type.IsInstanceOfType(c) && c.gameObject.activeInHierarchy) return c;
			foreach (GameObject go in mObjects) if (go && type.IsInstanceOfType(go) && go.activeInHierarchy) return go;
			return null;
		}

		// ---------- messages ----------

		internal static MethodInfo Find(Type type, string name, int maxParams)
		{
			string key = type.FullName + ":" + name + ":" + maxParams;
			MethodInfo found;
			if (mMethods.TryGetValue(key, out found)) return found;
			for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name == name && m.GetParameters().Length <= maxParams) { found = m; break; }
				}
			}
			mMethods[key] = found;
			return found;
		}

		/// Calls a message method on one behaviour; true when it has one.
		internal static bool Call(MonoBehaviour mb, string name, object arg, bool hasArg)
		{
			MethodInfo m = Find(mb.GetType(), name, 1);
			if (m == null) return false;
			ParameterInfo[] ps = m.GetParameters();
			object arg1 = hasArg ? arg : ps.Length == 1 && ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null;
			Invoke(mb, m, ps.Length == 0 ? null : new object[] { arg1 });
			return true;
		}

		internal static void Invoke(MonoBehaviour mb, MethodInfo m, object[] args)
		{
			try
			{
				object result = m.Invoke(mb, args);
				IEnumerator routine = result as IEnumerator;
				if (routine != null) StartCoroutine(mb, routine);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogError(mb.GetType().Name + "." + m.Name + ": " + e.InnerException);
			}
			catch (ArgumentException e)
			{
				Debug.LogError(mb.GetType().Name + "." + m.Name + ": " + e.Message);
			}
		}

		/// Sends a message to every behaviour on the object; the engine's own messages need no receiver.
		internal static bool Message(GameObject go, string name, object arg, bool hasArg)
		{
			bool received = false;
			foreach (Component c in go.mComponents.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb && mb.mAwoken && Call(mb, name, arg, hasArg)) received = true;
			}
			return received;
		}

		internal static void SendMessage(GameObject go, string name, object arg, bool hasArg)
		{
			if (!Message(go, name, arg, hasArg)) Debug.LogError("SendMessage " + name + " has no receiver!");
		}

		// ---------- coroutines ----------

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine co = new Coroutine();
			co.mOwner = owner;
			co.mStack.Push(routine);
			Advance(co);
			if (!co.mDone) mCoroutines.Add(co);
			return co;
		}

		static void Advance(Coroutine co)
		{
			while (co.mStack.Count > 0)
			{
				IEnumerator top = co.mStack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e)
				{
					Debug.LogError("Coroutine of " + co.mOwner.GetType().Name + ": " + e);
					more = false;
					co.mStack.Clear();
					break;
				}
				if (!more) { co.mStack.Pop(); continue; }
				object current = top.Current;
				if (current is IEnumerator) { co.mStack.Push((IEnumerator)current); continue; }
				co.mWait = current;
				co.mWaitFrame = mFrameCount;
				WaitForSeconds wait = current as WaitForSeconds;
				if (wait != null) co.mResumeAt = Time.time + wait.mSeconds;
				return;
			}
			co.mDone = true;
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine co in mCoroutines.ToArray())
			{
				if (co.mDone) continue;
				if (!co.mOwner || !co.mOwner.gameObject.activeInHierarchy) { co.mDone = true; continue; }
				object wait = co.mWait;
				bool resume;
				if (wait is WaitForEndOfFrame) resume = endOfFrame;
				else if (endOfFrame) resume = false;
				else if (wait is WaitForSeconds) resume = Time.time >= co.mResumeAt && mFrameCount > co.mWaitFrame;
				else if (wait is Coroutine) resume = ((Coroutine)wait).mDone;
				else resume = mFrameCount > co.mWaitFrame;
				if (resume) Advance(co);
			}
			mCoroutines.RemoveAll(co => co.mDone);
		}

		internal static void StopCoroutinesOf(Object owner)
		{
			foreach (Coroutine co in mCoroutines)
			{
				if (co.mOwner == owner || co.mOwner.gameObject == owner) co.mDone = true;
			}
		}

		// ---------- destroy and instantiate ----------

		internal static void Destroy(Object obj, float t)
		{
			if (!obj) return;
			// Outside a frame, a zero-delay Destroy takes effect immediately. Inside a frame, it
			// waits until after OnGUI and the end-of-frame coroutines. Unity instead always delays
			// destruction until after the current Update loop, and finishes it before rendering.
			if (!mInFrame && t <= 0f) DestroyNow(obj);
			else mDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
		}

		/// <summary>
		/// Removes the object at once without sending OnDisable or OnDestroy to its behaviours,
		/// whereas Unity calls both on each destroyed behaviour.
		/// </summary>
		internal static void DestroyNow(Object obj)
		{
			if (ReferenceEquals(obj, null) || obj.mDestroyed) return;
			GameObject go = obj as GameObject;
			if (go != null)
			{
				foreach (Transform child in go.transform.mChildren.ToArray()) DestroyNow(child.gameObject);
				foreach (Component c in go.mComponents) { c.mDestroyed = true; mComponents.Remove(c); }
				if (go.transform.parent != null) go.transform.parent.mChildren.Remove(go.transform);
				go.mDestroyed = true;
				mObjects.Remove(go);
				StopCoroutinesOf(go);
				return;
			}
			Component comp = (Component)obj;
			// Destroying a Transform here destroys its whole GameObject, while Unity refuses to
			// destroy a Transform and logs an error.
			if (comp is Transform) { DestroyNow(comp.gameObject); return; }
			comp.mDestroyed = true;
			comp.gameObject.mComponents.Remove(comp);
			mComponents.Remove(comp);
			StopCoroutinesOf(comp);
		}

		internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
		{
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			mDeferAwake++;
			GameObject copy = CloneTree(source, null, map);
			copy.name = source.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> pair in map)
			{
				if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
			}
			if (position.HasValue) copy.transform.position = position.Value;
			if (rotation.HasValue) copy.transform.rotation = rotation.Value;
			mDeferAwake--;
			AwakePending();
			return map[original];
		}

		static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(source.name);
			go.layer = source.layer;
			go.tag = source.tag;
			go.mActive = source.mActive;
			map[source] = go;
			map[source.transform] = go.transform;
			if (parent != null) go.transform.parent = parent;
			go.transform.localPosition = source.transform.localPosition;
			go.transform.localRotation = source.transform.localRotation;
			go.transform.localScale = source.transform.localScale;
			foreach (Component c in source.mComponents)
			{
				if (c is Transform) continue;
				Component clone = (Component)Activator.CreateInstance(c.GetType(), true);
				clone.mGameObject = go;
				go.mComponents.Add(clone);
				Added(clone);
				map[c] = clone;
			}
			foreach (Transform child in source.transform.mChildren) CloneTree(child.gameObject, go.transform, map);
			return go;
		}

		static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
		{
			for (Type t = from.GetType(); t != typeof(Component) && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				bool builtIn = t.Assembly == typeof(World).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsDefined(typeof(NonSerializedAttribute)) || f.IsInitOnly) continue;
					// Private fields of the game's own scripts are never copied, not even those
					// marked SerializeField, which Unity's Instantiate does copy. Public fields
					// are copied whatever their type, so a field Unity does not serialize, such as
					// a dictionary, ends up shared between the original and the clone.
					if (!builtIn && !f.IsPublic) continue;
					f.SetValue(to, Remap(f.GetValue(from), map));
				}
			}
			if (from is Behaviour) ((Behaviour)to).enabled = ((Behaviour)from).enabled;
		}

		/// Takes an object out of the scene, as a prefab asset: it no longer runs, is found or
		/// collides, and stays the source of Instantiate.
		internal static void MakeAsset(GameObject go)
		{
			mObjects.Remove(go);
			foreach (Component c in go.mComponents) mComponents.Remove(c);
			foreach (Transform child in go.transform.mChildren) MakeAsset(child.gameObject);
		}

		static object Remap(object value, Dictionary<Object, Object> map)
		{
			Object obj = value as Object;
			if (!ReferenceEquals(obj, null)) { Object found; return map.TryGetValue(obj, out found) ? found : obj; }
			Array array = value as Array;
			if (array != null)
			{
				Array copy = (Array)array.Clone();
				for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
				return copy;
			}
			IList list = value as IList;
			if (list != null && value.GetType().IsGenericType)
			{
				IList copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in list) copy.Add(Remap(item, map));
				return copy;
			}
			return value;
		}

		// ---------- levels and the frame ----------

		internal static void LoadLevel(int index)
		{
			if (mInFrame) { mPendingLevel = index; return; }
			foreach (GameObject go in mObjects.ToArray())
			{
				if (go && go.transform.parent == null && !go.mKeep) DestroyNow(go);
			}
			Application.mLoadedLevel = index;
			mDeferAwake++;
			try { mLevels[index](); }
			finally { mDeferAwake--; }
			AwakePending();
		}

		internal static void Frame(float dt)
		{
			mInFrame = true;
			mFrameCount++;
			mFixedAccum += dt * Time.timeScale;
			// A long frame runs as many FixedUpdate steps as fit in the accumulated time, with no
			// cap. Unity limits a frame's time, and so its catch-up steps, by
			// Time.maximumDeltaTime.
			while (mFixedAccum >= Time.fixedDeltaTime - 1e-6f)
			{
				mFixedAccum -= Time.fixedDeltaTime;
				Time.deltaTime = Time.fixedDeltaTime;
				StartPending();
				CallAll("FixedUpdate");
				Physics.Simulate(Time.fixedDeltaTime);
			}
			Time.deltaTime = dt * Time.timeScale;
			Time.time += Time.deltaTime;
			StartPending();
			CallAll("Update");
			NavMeshAgent.UpdateAgents(Time.deltaTime);
			RunCoroutines(false);
			CallAll("LateUpdate");
			Animator.UpdateAnimators(Time.deltaTime);
			Camera.RenderAll();
			GUI.Clear();
			CallAll("OnGUI");
			RunCoroutines(true);
			mInFrame = false;
			foreach (KeyValuePair<Object, float> pair in mDestroy.ToArray())
			{
				if (pair.Value > Time.time) continue;
				mDestroy.Remove(pair);
				DestroyNow(pair.Key);
			}
			Input.EndFrame();
			if (mPendingLevel >= 0)
			{
				int level = mPendingLevel;
				mPendingLevel = -1;
				LoadLevel(level);
			}
		}

		internal static void DrawGizmos()
		{
			Gizmos.Clear();
			foreach (MonoBehaviour mb in Behaviours()) Call(mb, "OnDrawGizmos", null, false);
		}
	}
}

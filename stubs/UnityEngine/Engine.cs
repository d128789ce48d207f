// Stand-in for the Unity engine's player loop: the registry of live objects, waking (Awake, OnEnable, Start),
// the fixed-step frame (Start, Update, timers, coroutines, LateUpdate, end of frame), Destroy, scene loading
// through builders that the host registers, and Instantiate's deep copy. The host drives it with Step().
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		/// <summary>
		/// Each Step advances time by this fixed 1/60 s, scaled by Time.timeScale, and unscaledTime
		/// by 1/60 s, whereas in Unity the frame time follows the real frame rate.
		/// </summary>
		public const float FrameTime = 1f / 60f;
		internal static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<Timer> timers = new List<Timer>();
		static readonly List<Object> pendingDestroy = new List<Object>();
		static readonly HashSet<GameObject> sleeping = new HashSet<GameObject>();
		static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
		static readonly List<string> sceneOrder = new List<string>();
		static int buildDepth;
		public static double time, unscaledTime;
		public static int frameCount;
		static string pendingScene;
		static AsyncOperation pendingOperation;
		public static string loadedSceneName = "";
		public static int loadedSceneIndex = -1;

		class Timer { public double at; public Object owner; public Action action; public string name; }

		/// <summary>Forgets every object, scene and timer: a fresh engine, as a new run of the program.</summary>
		public static void Reset()
		{
			objects.Clear(); behaviours.Clear(); coroutines.Clear(); timers.Clear(); pendingDestroy.Clear(); sleeping.Clear();
			sceneBuilders.Clear(); sceneOrder.Clear(); Resources.prefabs.Clear();
			buildDepth = 0; time = unscaledTime = 0; frameCount = 0; pendingScene = null; pendingOperation = null;
			loadedSceneName = ""; loadedSceneIndex = -1; Time.timeScale = 1; Input.Clear(); Application.quitRequested = false;
		}

		// ---------------------------------------------------------------- registry
		internal static void Register(GameObject go)
		{
			objects.Add(go);
			if (buildDepth > 0) sleeping.Add(go);
		}
		internal static void RegisterComponent(Component c) { if (c is MonoBehaviour) behaviours.Add((MonoBehaviour)c); }
		/// <summary>Every object of the scene and of DontDestroyOnLoad, active or not (for the host's commands).</summary>
		public static IEnumerable<GameObject> AllObjects() { return LiveObjects().ToList(); }
		internal static IEnumerable<GameObject> LiveObjects() { return objects.Where(g => !g.destroyed && !IsAsleep(g)); }

		/// <summary>True for prefabs and for objects of a scene that is still being built: they get no messages.</summary>
		public static bool IsAsleep(GameObject go)
		{
			for (Transform t = go.transform; t != null; t = t.parentInternal)
				if (t.gameObject.isPrefab || sleeping.Contains(t.gameObject)) return true;
			return false;
		}

		/// <summary>Makes an object a prefab: outside the scene, never found, woken or updated; Instantiate copies it.</summary>
		public static GameObject MakePrefab(GameObject go) { go.isPrefab = true; sleeping.Remove(go); return go; }

		internal static GameObject Find(string path)
		{
			bool rooted = path.StartsWith("/");
			string[] parts = path.Trim('/').Split('/');
			foreach (GameObject g in LiveObjects())
			{
				if (g.name != parts[parts.Length - 1] || !g.activeInHierarchy) continue;
				Transform t = g.transform;
				bool ok = true;
				for (int i = parts.Length - 2; i >= 0 && ok; i--)
				{
					t = t.parentInternal;
					ok = t != null && t.name == parts[i];
				}
				if (ok && rooted && t.parentInternal != null) ok = false;
				if (ok) return g;
			}
			return null;
		}

		internal static IEnumerable<Object> FindObjects(Type type)
		{
			foreach (GameObject g in LiveObjects().ToList())
			{
				if (!g.activeInHierarchy) continue;
				if (type.IsInstanceOfType(g)) { yield return g; continue; }
				foreach (Component c in g.components.ToList())
					if (!c.destroyed && type.IsInstanceOfType(c) && (!(c is Behaviour) || ((Behaviour)c).enabled)) yield return c;
			}
		}

		// ---------------------------------------------------------------- waking
		internal static void WakeComponent(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null) { if (!c.destroyed) c.OnEngineEnable(); return; }
			if (mb.destroyed) return;
			if (!mb.awoken) { mb.awoken = true; Messages.Invoke(mb, "Awake"); }
			if (mb.enabledValue && !mb.destroyed && mb.gameObject.activeInHierarchy && !mb.onEnableCalled)
			{
				mb.onEnableCalled = true;
				Messages.Invoke(mb, "OnEnable");
			}
		}

		/// <summary>Awake (once) and OnEnable for every component of an object that has just become active, children too.</summary>
		internal static void Activate(GameObject go)
		{
			if (go.destroyed || !go.activeInHierarchy) return;
			foreach (Component c in go.components.ToArray())
			{
				if (!go.activeInHierarchy) return;
				WakeComponent(c);
			}
			foreach (Transform child in go.transform.children.ToArray())
				if (child.gameObject.activeSelfValue) Activate(child.gameObject);
		}

		/// <summary>OnDisable for an object that has just become inactive, children too; its coroutines stop.</summary>
		internal static void Deactivate(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null) { c.OnEngineDisable(); continue; }
				StopCoroutines(mb, null);
				if (mb.onEnableCalled) { mb.onEnableCalled = false; Messages.Invoke(mb, "OnDisable"); }
			}
			foreach (Transform child in go.transform.children.ToArray())
				if (child.gameObject.activeSelfValue) Deactivate(child.gameObject);
		}

		// ---------------------------------------------------------------- coroutines and timers
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null) return null;
			if (!owner.gameObject.activeInHierarchy || owner.destroyed)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine { routine = routine, owner = owner, methodName = methodName };
			coroutines.Add(co);
			Advance(co);
			return co;
		}

		static void Advance(Coroutine co)
		{
			bool more;
			try { more = co.routine.MoveNext(); }
			catch (Exception e) { Debug.LogException(e); more = false; }
			if (!more) { co.done = true; return; }
			object y = co.routine.Current;
			co.waitingFor = y;
			co.stepFrame = frameCount;
			if (y is WaitForSeconds) co.resumeAt = time + ((WaitForSeconds)y).seconds;
		}

		static bool Ready(Coroutine co, bool endOfFrame)
		{
			object y = co.waitingFor;
			if (y is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame) return false;
			if (y == null) return co.stepFrame < frameCount;
			if (y is WaitForSeconds) return time >= co.resumeAt - 1e-9;
			// Any other yielded value, such as another Coroutine or an AsyncOperation, resumes on
			// the next frame in this stub, while Unity waits until that coroutine or operation has
			// finished.
			return co.stepFrame < frameCount;
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.done) continue;
				if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) { co.done = true; continue; }
				if (Ready(co, endOfFrame)) Advance(co);
			}
			coroutines.RemoveAll(c => c.done);
		}

		internal static void StopCoroutines(MonoBehaviour owner, string methodName)
		{
			foreach (Coroutine co in coroutines) if (co.owner == (object)owner && (methodName == null || co.methodName == methodName)) co.done = true;
		}

		/// <summary>Runs an action after a delay of scaled time, unless its owner is gone by then.</summary>
		public static void Schedule(Object owner, float delay, Action action, string name = null)
		{
			timers.Add(new Timer { at = time + delay, owner = owner, action = action, name = name });
		}
		public static void CancelScheduled(Object owner, string name)
		{
			timers.RemoveAll(t => ReferenceEquals(t.owner, owner) && (name == null || t.name == name));
		}
		internal static void ScheduleInvoke(MonoBehaviour mb, string method, float delay)
		{
			Schedule(mb, delay, () => Messages.Invoke(mb, method));
		}

		static void RunTimers()
		{
			foreach (Timer t in timers.Where(t => time >= t.at - 1e-9).OrderBy(t => t.at).ToList())
			{
				timers.Remove(t);
				if (t.owner != null && t.owner.destroyed) continue;
				try { t.action(); } catch (Exception e) { Debug.LogException(e); }
			}
		}

		// ---------------------------------------------------------------- destroying
		internal static void ScheduleDestroy(Object obj, float delay)
		{
			if (delay > 0) Schedule(null, delay, () => { if (!obj.destroyed) pendingDestroy.Add(obj); });
			else if (!pendingDestroy.Contains(obj)) pendingDestroy.Add(obj);
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			GameObject go = obj as GameObject;
			if (go != null)
			{
				if (go.activeInHierarchy && !IsAsleep(go)) Deactivate(go);
				foreach (Transform t in go.transform.Walk(true).Reverse().ToList()) Kill(t.gameObject);
				if (go.transform.parentInternal != null) go.transform.parentInternal.children.Remove(go.transform);
				return;
			}
			// A Transform reaching this point is removed like any other component in this stub,
			// whereas Unity refuses to destroy a Transform and logs an error telling you to
			// destroy the game object instead.
			Component c = (Component)obj;
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				StopCoroutines(mb, null);
				if (mb.onEnableCalled) { mb.onEnableCalled = false; Messages.Invoke(mb, "OnDisable"); }
				if (mb.awoken) Messages.Invoke(mb, "OnDestroy");
			}
			c.destroyed = true;
			c.gameObject.components.Remove(c);
		}

		static void Kill(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null) { StopCoroutines(mb, null); if (mb.awoken) Messages.Invoke(mb, "OnDestroy"); }
				c.destroyed = true;
			}
			go.destroyed = true;
			sleeping.Remove(go);
		}

		static void Sweep()
		{
			objects.RemoveAll(g => g.destroyed);
			behaviours.RemoveAll(b => b.destroyed);
		}

		// ---------------------------------------------------------------- scenes
		/// <summary>The host registers a builder for each scene; the build index is the order of registration.</summary>
		public static void RegisterScene(string name, Action builder)
		{
			if (!sceneBuilders.ContainsKey(name)) sceneOrder.Add(name);
			sceneBuilders[name] = builder;
		}
		public static string SceneName(int index) { return index >= 0 && index < sceneOrder.Count ? sceneOrder[index] : null; }
		public static int SceneIndex(string name) { return sceneOrder.IndexOf(name); }

		internal static void RequestScene(string name, AsyncOperation op)
		{
			if (!sceneBuilders.ContainsKey(name)) { Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings"); return; }
			pendingScene = name; pendingOperation = op;
		}

		/// <summary>Destroys every object not kept with DontDestroyOnLoad, builds the scene, then wakes what was built.</summary>
		public static void LoadScene(string name)
		{
			foreach (GameObject g in objects.ToList())
				if (!g.destroyed && !g.isPrefab && g.transform.parentInternal == null && !g.keepOnLoad && !IsAsleep(g)) DestroyNow(g);
			Sweep();
			loadedSceneName = name; loadedSceneIndex = SceneIndex(name);
			Build(sceneBuilders[name]);
		}

		/// <summary>Runs a builder with waking held back, then wakes every active object it made, in the order made.</summary>
		public static void Build(Action builder)
		{
			buildDepth++;
			try { builder(); }
			finally { buildDepth--; }
			if (buildDepth > 0) return;
			List<GameObject> built = objects.Where(g => sleeping.Contains(g)).ToList();
			sleeping.Clear();
			foreach (GameObject g in built)
				if (!g.destroyed && !IsAsleep(g) && (g.transform.parentInternal == null || !built.Contains(g.transform.parentInternal.gameObject)) && g.activeInHierarchy)
					Activate(g);
		}

		// ---------------------------------------------------------------- the frame
		/// <summary>One frame of 1/60 s: Start, Update, timers, coroutines, LateUpdate, end of frame.</summary>
		public static void Step()
		{
			frameCount++;
			time += FrameTime * Time.timeScale;
			unscaledTime += FrameTime;
			// An operation jumps to 0.9 progress on the first frame after it is requested and
			// finishes at the end of that frame if activation is allowed, whereas Unity reaches
			// 0.9 only once loading is done, which can take many frames.
			if (pendingOperation != null && !pendingOperation.isDone && pendingOperation.progress < 0.9f) pendingOperation.progress = 0.9f;

			for (int pass = 0; pass < 10; pass++)
			{
				List<MonoBehaviour> toStart = behaviours.Where(b => !b.started && b.awoken && !b.destroyed && b.isActiveAndEnabled && !IsAsleep(b.gameObject)).ToList();
				if (toStart.Count == 0) break;
				foreach (MonoBehaviour b in toStart)
				{
					if (b.started || b.destroyed || !b.isActiveAndEnabled) continue;
					b.started = true;
					object r = Messages.Invoke(b, "Start");
					if (r is IEnumerator) StartCoroutine(b, (IEnumerator)r, "Start");
				}
			}
			// Only Update and LateUpdate are sent during the frame in this stub, whereas Unity
			// also calls FixedUpdate, OnGUI and the physics and rendering messages.
			CallAll("Update");
			RunTimers();
			RunCoroutines(false);
			CallAll("LateUpdate");
			RunCoroutines(true);
			foreach (Object o in pendingDestroy.ToArray()) DestroyNow(o);
			pendingDestroy.Clear();
			Sweep();
			Input.EndFrame();
			if (pendingScene != null && (pendingOperation == null || pendingOperation.allowSceneActivation))
			{
				string s = pendingScene; AsyncOperation op = pendingOperation;
				pendingScene = null; pendingOperation = null;
				LoadScene(s);
				if (op != null) { op.progress = 1f; op.isDone = true; }
			}
		}

		static void CallAll(string message)
		{
			foreach (MonoBehaviour b in behaviours.ToArray())
				if (b.started && !b.destroyed && b.isActiveAndEnabled && !IsAsleep(b.gameObject) && Messages.Has(b, message))
					Messages.Invoke(b, message);
		}

		public static void Run(float seconds)
		{
			int frames = Math.Max(1, (int)Math.Ceiling(seconds / FrameTime - 1e-6));
			for (int i = 0; i < frames && !Application.quitRequested; i++) Step();
		}
	}

	/// <summary>Instantiate: a deep copy of the whole hierarchy with every component; references that point
	/// inside the copied hierarchy are pointed at the copies, others are kept.</summary>
	static class Cloner
	{
		internal static Object Instantiate(Object original)
		{
			if (ReferenceEquals(original, null) || original.destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? ((Component)original).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject holdAsleep = new GameObject("__clone");
			Engine.MakePrefab(holdAsleep);
			GameObject clone = CloneTree(src, map, holdAsleep.transform);
			foreach (KeyValuePair<Object, Object> kv in map.ToList())
				if (kv.Key is Component) CopyFields(kv.Key, kv.Value, map);
			clone.name = src.name + "(Clone)";
			clone.transform.parentInternal = null;
			holdAsleep.transform.children.Clear();
			holdAsleep.destroyed = true;
			clone.transform.position = src.transform.position;
			if (!Engine.IsAsleep(clone) && clone.activeInHierarchy) Engine.Activate(clone);
			return map[original];
		}

		static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map, Transform parent)
		{
			GameObject g = new GameObject(src.name);
			g.transform.parentInternal = parent; parent.children.Add(g.transform);
			g.tag = src.tag; g.layer = src.layer; g.activeSelfValue = src.activeSelfValue;
			map[src] = g;
			foreach (Component c in src.components)
			{
				if (c.destroyed) continue;
				Component n = c is Transform ? g.AddComponentInternal(c.GetType(), false) : Create(g, c.GetType());
				map[c] = n;
			}
			foreach (Transform child in src.transform.children)
				if (!child.destroyed) CloneTree(child.gameObject, map, g.transform);
			return g;
		}

		static Component Create(GameObject g, Type type)
		{
			Component n = (Component)Activator.CreateInstance(type, true);
			n.go = g;
			g.components.Add(n);
			Engine.RegisterComponent(n);
			return n;
		}

		/// <summary>Unity's serializer leaves no serialized array, list or string of a script null.</summary>
		internal static void InitSerialized(Component c)
		{
			if (c.GetType().Assembly == typeof(Object).Assembly) return;
			foreach (FieldInfo f in Fields(c.GetType()))
			{
				if (f.GetValue(c) != null) continue;
				if (f.FieldType.IsArray && f.FieldType.GetArrayRank() == 1) f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
				else if (f.FieldType == typeof(string)) f.SetValue(c, "");
				else if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(f.FieldType));
			}
		}

		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

		/// <summary>What Unity serialises: public and [SerializeField] fields of the game's scripts; every field of
		/// the engine's own components but their bookkeeping.</summary>
		static FieldInfo[] Fields(Type type)
		{
			FieldInfo[] f;
			if (fieldCache.TryGetValue(type, out f)) return f;
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo fi in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (fi.IsDefined(typeof(NonSerializedAttribute), false) || fi.IsInitOnly) continue;
					bool engineType = t.Assembly == typeof(Object).Assembly;
					if (engineType || fi.IsPublic || fi.IsDefined(typeof(SerializeField), false)) list.Add(fi);
				}
			fieldCache[type] = f = list.ToArray();
			return f;
		}

		static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
		{
			foreach (FieldInfo f in Fields(src.GetType())) f.SetValue(dst, CopyValue(f.GetValue(src), map));
		}

		static object CopyValue(object v, Dictionary<Object, Object> map)
		{
			if (v == null) return null;
			Object o = v as Object;
			if (!ReferenceEquals(o, null)) { Object m; return map.TryGetValue(o, out m) ? m : o; }
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || v is string || v is Delegate) return v;
			if (t.IsArray)
			{
				Array a = (Array)v;
				if (a.Rank != 1) return a.Clone();
				Array n = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), map), i);
				return n;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList l = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v) l.Add(CopyValue(e, map));
				return l;
			}
			// Dictionaries are copied entry by entry in this stub, whereas Unity does not
			// serialize dictionaries, so a Unity clone gets only what the field's initializer or
			// constructor gives.
			if (v is IDictionary)
			{
				IDictionary d = (IDictionary)Activator.CreateInstance(t);
				foreach (DictionaryEntry e in (IDictionary)v) d[e.Key] = CopyValue(e.Value, map);
				return d;
			}
			if (v is Events.UnityEventBase) return ((Events.UnityEventBase)v).CloneFor(map);
			if (t.IsValueType) return v;
			if (t.IsDefined(typeof(SerializableAttribute), false) && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
			{
				object n = Activator.CreateInstance(t, true);
				CopyFields(v, n, map);
				return n;
			}
			return v;
		}
	}
}

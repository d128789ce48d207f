// Stand-in for the Unity engine's object model: Object, GameObject, Component, Behaviour, MonoBehaviour,
// with Instantiate (deep copy of a hierarchy), Destroy at the end of the frame, activation and messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute
	{
		public Type type;
		public RequireComponent(Type type) { this.type = type; }
	}

	public class Object
	{
		[NonSerialized] internal bool destroyed;
		[NonSerialized] internal string objectName = "";
		[NonSerialized] static int nextId;
		[NonSerialized] internal int id = ++nextId;

		public virtual string name { get { return objectName; } set { objectName = value; } }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }
		public override bool Equals(object o) { return ReferenceEquals(this, o) || (o == null && destroyed); }
		public override int GetHashCode() { return id; }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			if (IsNull(a) && IsNull(b)) return ReferenceEquals(a, null) || ReferenceEquals(b, null) || ReferenceEquals(a, b);
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }

		public static Object Instantiate(Object original) { return Cloner.Instantiate(original); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Instantiate(original); }

		public static void Destroy(Object obj) { Destroy(obj, 0); }
		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			Engine.ScheduleDestroy(obj, t);
		}
		public static void DontDestroyOnLoad(Object obj)
		{
			if (IsNull(obj)) return;
			GameObject go = obj as GameObject ?? ((Component)obj).gameObject;
			// Marks the root, so calling this on a child keeps its whole hierarchy in this stub,
			// whereas Unity warns that DontDestroyOnLoad works only for root objects and does not
			// keep a child.
			go.transform.root.gameObject.keepOnLoad = true;
		}
		public static Object FindObjectOfType(Type type) { return Engine.FindObjects(type).FirstOrDefault(); }
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static T[] FindObjectsOfType<T>() where T : Object { return Engine.FindObjects(typeof(T)).Cast<T>().ToArray(); }
	}

	public sealed class GameObject : Object
	{
		[NonSerialized] internal readonly List<Component> components = new List<Component>();
		[NonSerialized] internal bool activeSelfValue = true;
		[NonSerialized] internal bool keepOnLoad;
		[NonSerialized] internal bool isPrefab;
		/// <summary>
		/// Any string is accepted as a tag and any int as a layer in this stub, whereas Unity
		/// throws for a tag that is not defined and rejects layers outside 0 to 31.
		/// </summary>
		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name, params Type[] types)
		{
			objectName = name;
			Engine.Register(this);
			AddComponentInternal(typeof(Transform), false);
			foreach (Type t in types) AddComponent(t);
		}

		public Transform transform { get { return (Transform)components[0]; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return activeSelfValue; } }
		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parentInternal) if (!t.gameObject.activeSelfValue) return false;
				return !destroyed;
			}
		}

		public void SetActive(bool value)
		{
			if (activeSelfValue == value) return;
			bool wasActive = activeInHierarchy;
			activeSelfValue = value;
			bool isActive = activeInHierarchy;
			if (wasActive == isActive || Engine.IsAsleep(this)) return;
			if (isActive) Engine.Activate(this); else Engine.Deactivate(this);
		}

		internal Component AddComponentInternal(Type type, bool wake)
		{
			if (typeof(Transform).IsAssignableFrom(type) && components.Count > 0 && type.IsInstanceOfType(components[0])) return components[0];
			Component c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			if (c is Transform)
			{
				if (components.Count > 0)
				{
					// Transform to RectTransform, as Unity does when a UI component is added
					Transform old = (Transform)components[0];
					((Transform)c).CopyFrom(old);
					components[0] = c;
					old.ReplaceWith((Transform)c);
					old.destroyed = true;
					return c;
				}
				components.Add(c);
				return c;
			}
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(r.type) == null) AddComponentInternal(r.type, wake);
			components.Add(c);
			Cloner.InitSerialized(c);
			Engine.RegisterComponent(c);
			if (wake && activeInHierarchy && !Engine.IsAsleep(this)) Engine.WakeComponent(c);
			return c;
		}
		public Component AddComponent(Type type) { return AddComponentInternal(type, true); }
		public T AddComponent<T>() where T : Component { return (T)AddComponentInternal(typeof(T), true); }

		public Component GetComponent(Type type)
		{
			foreach (Component c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T GetComponent<T>() { foreach (Component c in components) if (!c.destroyed && c is T) return (T)(object)c; return default(T); }
		public T[] GetComponents<T>() { return components.Where(c => !c.destroyed && c is T).Cast<T>().ToArray(); }
		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive)
		{
			return transform.Walk(includeInactive).SelectMany(t => t.gameObject.components).Where(c => !c.destroyed && c is T).Cast<T>().FirstOrDefault();
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return transform.Walk(includeInactive).SelectMany(t => t.gameObject.components).Where(c => !c.destroyed && c is T).Cast<T>().ToArray();
		}
		public T GetComponentInParent<T>()
		{
			for (Transform t = transform; t != null; t = t.parentInternal) { T c = t.gameObject.GetComponent<T>(); if (c != null && !c.Equals(null)) return c; }
			return default(T);
		}

		public void SendMessage(string method, object arg)
		{
			// Nothing is logged when no component has the method in this stub, whereas Unity's
			// default RequireReceiver option logs an error that the message has no receiver.
			foreach (Component c in components.ToArray()) if (c is MonoBehaviour && !c.destroyed) Messages.Invoke(c, method, arg, true);
		}

		public static GameObject Find(string name) { return Engine.Find(name); }
	}

	public class Component : Object
	{
		[NonSerialized] internal GameObject go;
		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go == null ? null : go.transform; } }
		public override string name { get { return go.name; } set { go.name = value; } }
		public string tag { get { return go.tag; } set { go.tag = value; } }
		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return go.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }
		/// <summary>Engine components' own reaction when their object becomes active or inactive.</summary>
		internal virtual void OnEngineEnable() { }
		internal virtual void OnEngineDisable() { }
	}

	public class Behaviour : Component
	{
		internal bool enabledValue = true;
		public bool enabled
		{
			get { return enabledValue; }
			set
			{
				if (enabledValue == value) return;
				enabledValue = value;
				if (this is MonoBehaviour && !destroyed && go != null && go.activeInHierarchy && !Engine.IsAsleep(go))
				{
					MonoBehaviour mb = (MonoBehaviour)this;
					if (value) Engine.WakeComponent(mb);
					else if (mb.onEnableCalled) { mb.onEnableCalled = false; Messages.Invoke(mb, "OnDisable"); }
				}
			}
		}
		public bool isActiveAndEnabled { get { return enabledValue && !destroyed && go.activeInHierarchy; } }
	}

	public class Coroutine : YieldInstruction
	{
		internal IEnumerator routine;
		internal MonoBehaviour owner;
		internal object waitingFor;
		internal double resumeAt;
		internal int stepFrame;
		internal bool done;
		internal string methodName;
	}

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool awoken, started, onEnableCalled;

		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			IEnumerator e = (IEnumerator)Messages.Invoke(this, methodName, value, false);
			return Engine.StartCoroutine(this, e, methodName);
		}
		public void StopAllCoroutines() { Engine.StopCoroutines(this, null); }
		public void Invoke(string methodName, float time) { Engine.ScheduleInvoke(this, methodName, time); }
	}

	/// <summary>Finds and calls a message by name (private ones too), as Unity does.</summary>
	public static class Messages
	{
		static readonly Dictionary<(Type, string), MethodInfo[]> cache = new Dictionary<(Type, string), MethodInfo[]>();

		public static MethodInfo[] Find(Type type, string name)
		{
			MethodInfo[] found;
			if (cache.TryGetValue((type, name), out found)) return found;
			List<MethodInfo> list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && !list.Any(x => x.GetBaseDefinition() == m.GetBaseDefinition())) list.Add(m);
			found = list.ToArray();
			cache[(type, name)] = found;
			return found;
		}

		public static bool Has(object target, string name) { return Find(target.GetType(), name).Length > 0; }

		/// <summary>Calls the message on the target; exceptions are logged and swallowed, as in Unity's frame loop.</summary>
		public static object Invoke(object target, string name, object arg = null, bool catchErrors = true)
		{
			MethodInfo[] methods = Find(target.GetType(), name);
			if (methods.Length == 0) return null;
			MethodInfo m = methods.FirstOrDefault(x => x.GetParameters().Length == (arg == null ? 0 : 1) && (arg == null || x.GetParameters()[0].ParameterType.IsInstanceOfType(arg)))
				?? methods.FirstOrDefault(x => x.GetParameters().Length == 1 && arg == null && !x.GetParameters()[0].ParameterType.IsValueType)
				?? methods.FirstOrDefault(x => x.GetParameters().Length == 1 && arg != null && arg is IConvertible && x.GetParameters()[0].ParameterType.IsPrimitive)
				?? methods.FirstOrDefault(x => x.GetParameters().Length == 0);
			if (m == null) return null;
			object[] args = m.GetParameters().Length == 0 ? new object[0] : new object[] { ConvertArg(arg, m.GetParameters()[0].ParameterType) };
			if (!catchErrors) return Call(m, target, args);
			try { return Call(m, target, args); }
			catch (Exception e) { Debug.LogException(e); return null; }
		}

		internal static object ConvertArg(object arg, Type to)
		{
			if (arg == null || to.IsInstanceOfType(arg)) return arg;
			if (to.IsEnum) return Enum.ToObject(to, Convert.ToInt32(arg));
			return Convert.ChangeType(arg, to, System.Globalization.CultureInfo.InvariantCulture);
		}

		static object Call(MethodInfo m, object target, object[] args)
		{
			try { return m.Invoke(m.IsStatic ? null : target, args); }
			catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
		}
	}
}

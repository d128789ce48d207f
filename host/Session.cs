// The player's commands: each line stands for a tap, drag, key or wait, and the frames it needs then run.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
	/// <summary>
	/// Holds only the output callback. Each Execute call parses one line, acts on the scene, then
	/// advances the engine so the game reacts before the next line is read: half a second after
	/// most input commands, one frame after a hover.
	/// </summary>
	public class Session
	{
		/// <summary>The frames that run after an input command: half a second, as a menu's clip takes.</summary>
		public const float SettleSeconds = 0.5f;
		/// <summary>
		/// Every result, listing and error line goes through this; Program passes
		/// Console.WriteLine.
		/// </summary>
		readonly Action<string> print;

		public Session(Action<string> print) { this.print = print; }

		/// <summary>Runs one command line; returns false on quit.</summary>
		public bool Execute(string line)
		{
			string[] w = Split(line.Trim());
			// A blank line or one starting with # does nothing and keeps the session running.
			if (w.Length == 0 || w[0].StartsWith("#")) return true;
			// A missing argument (w[1] or w[2] out of range), an unparsable number or an unknown
			// object throws here and is printed as "error: ...", so one bad line never ends the
			// session; only OutOfMemoryException escapes.
			try
			{
				switch (w[0])
				{
					case "show": Show(w.Length > 1 ? w[1] : null); return true;
					case "call": Call(w); Settle(); return true;
					case "click": Click(Resolve(w[1])); Settle(); return true;
					case "drag": Drag(Resolve(w[1]), Float(w[2]), Float(w[3])); Settle(); return true;
					case "drop": Drop(Resolve(w[1]), Resolve(w[2])); Settle(); return true;
					// Hover and unhover advance a single frame, not a full settle.
					case "hover": Send<IPointerEnterHandler>(Resolve(w[1]), h => h.OnPointerEnter(Pointer(Resolve(w[1])))); Step(); return true;
					case "unhover": Send<IPointerExitHandler>(Resolve(w[1]), h => h.OnPointerExit(Pointer(Resolve(w[1])))); Step(); return true;
					case "touch": Touch(w.Skip(1).ToArray()); return true;
					case "set": Set(w); Settle(); return true;
					// Key settles inside itself. "wait 2" runs two seconds of frames with no
					// input.
					case "key": Key(w[1]); return true;
					case "wait": Engine.Run(Float(w[1])); return true;
					case "quit": return false;
					default: print("unknown command: " + w[0]); return true;
				}
			}
			catch (Exception e) when (!(e is OutOfMemoryException))
			{
				// Reflection wraps an exception thrown by an invoked method in
				// TargetInvocationException, so the inner message is the one worth printing.
				print("error: " + (e is TargetInvocationException ? e.InnerException.Message : e.Message));
				return true;
			}
		}

		/// <summary>
		/// Splits on spaces, with double quotes grouping words and then being dropped; runs of
		/// spaces give no empty words. For example, click "Menu/Play Button" gives ["click",
		/// "Menu/Play Button"], and an unclosed quote keeps the rest of the line as one word.
		/// </summary>
		static string[] Split(string line)
		{
			List<string> r = new List<string>();
			StringBuilder cur = new StringBuilder();
			bool quoted = false;
			foreach (char c in line)
			{
				if (c == '"') { quoted = !quoted; continue; }
				if (c == ' ' && !quoted) { if (cur.Length > 0) { r.Add(cur.ToString()); cur.Clear(); } continue; }
				cur.Append(c);
			}
			if (cur.Length > 0) r.Add(cur.ToString());
			return r.ToArray();
		}

		/// <summary>
		/// Invariant culture, so "0.5" parses the same under any system locale.
		/// </summary>
		static float Float(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }
		static void Step() { Engine.Step(); }
		static void Settle() { Engine.Run(SettleSeconds); }

		// ------------------------------------------------------------ finding objects
		/// <summary>An object by its path (names split by '/'; the first name may be anywhere), active ones first.</summary>
		public static GameObject Find(string path)
		{
			// The last name is matched first, then the parents are walked upward comparing each
			// earlier name; the first name need not be a root. For example, "Panel/Play" matches
			// any Play whose parent is named Panel. This returns null when nothing matches.
			string[] parts = path.Trim('/').Split('/');
			List<GameObject> found = new List<GameObject>();
			foreach (GameObject g in Engine.AllObjects())
			{
				if (g.name != parts[parts.Length - 1]) continue;
				Transform t = g.transform;
				bool ok = true;
				for (int i = parts.Length - 2; i >= 0 && ok; i--) { t = t.parent; ok = t != null && t.name == parts[i]; }
				if (ok) found.Add(g);
			}
			return found.FirstOrDefault(g => g.activeInHierarchy) ?? found.FirstOrDefault();
		}

		static GameObject Resolve(string path)
		{
			GameObject g = Find(path);
			if (g == null) throw new ArgumentException("no object " + path);
			return g;
		}

		// ------------------------------------------------------------ show
		void Show(string path)
		{
			// With a path, the whole subtree is printed, including inactive and empty objects.
			// Without one, the scene name is printed, then the active roots with empty branches
			// pruned, then each MenuManager's current menu.
			if (path != null) { Print(Resolve(path).transform, 0, true); return; }
			print("scene " + Application.loadedLevelName);
			foreach (GameObject root in Engine.AllObjects().Where(g => g.transform.parent == null && g.activeSelf))
				Print(root.transform, 0, false);
			foreach (MenuManager m in UnityEngine.Object.FindObjectsOfType<MenuManager>())
				print("menu of " + m.name + ": " + (m.CurrentMenu != null ? m.CurrentMenu.name : "none"));
		}

		/// <summary>An object and its children; on the whole screen, objects with nothing to show are left out and a
		/// chain of bare objects is written as one path.</summary>
		void Print(Transform t, int depth, bool all)
		{
			string name = t.name, d = Describe(t.gameObject);
			List<Transform> children = Shown(t, all);
			// Roots are never collapsed (depth > 0). For example, Canvas > Panel > Play with a
			// bare Panel prints "Panel/Play: ..." at Panel's depth, and the inactive mark reflects
			// the last object in the chain.
			while (!all && d == "" && children.Count == 1 && depth > 0)
			{
				t = children[0];
				name += "/" + t.name;
				d = Describe(t.gameObject);
				children = Shown(t, all);
			}
			print(new string(' ', depth * 2) + name + (t.gameObject.activeSelf ? "" : " (inactive)") + d);
			for (int i = 0; i < children.Count; i++)
			{
				// A long child list is cut only when it has more than 170 entries: with 200
				// children, 160 are printed and then "... 40 more".
				if (i == 160 && children.Count > 170) { print(new string(' ', depth * 2 + 2) + "... " + (children.Count - 160) + " more"); break; }
				Print(children[i], depth + 1, all);
			}
		}

		static List<Transform> Shown(Transform t, bool all)
		{
			// On the whole screen, a child stays only if it is active and it or some active
			// descendant has a description; HasContent recurses through the entire subtree.
			return t.Cast<Transform>().Where(c => all || (c.gameObject.activeSelf && HasContent(c))).ToList();
		}

		static bool HasContent(Transform t)
		{
			return Describe(t.gameObject) != "" || t.Cast<Transform>().Any(c => c.gameObject.activeSelf && HasContent(c));
		}

		/// <summary>
		/// Each recognised component adds notes, which are joined after ": ". An empty result means
		/// "bare" to Print and HasContent. Text line breaks are escaped so each object stays on one
		/// output line.
		/// </summary>
		static string Describe(GameObject g)
		{
			List<string> r = new List<string>();
			foreach (Component c in g.GetComponents<Component>())
			{
				if (c is Text) r.Add("\"" + ((Text)c).text.Replace("\n", "\\n") + "\"");
				else if (c is InputField) r.Add("input \"" + ((InputField)c).text + "\"");
				else if (c is Toggle) r.Add(((Toggle)c).isOn ? "[x]" : "[ ]");
				else if (c is Scrollbar) r.Add("value " + ((Scrollbar)c).value.ToString("0.00", CultureInfo.InvariantCulture));
				else if (c is Image)
				{
					Image i = (Image)c;
					if (i.sprite != null && i.sprite.name != "") r.Add("image " + i.sprite.name);
					// Fill is noted only below 1; for example, 0.25 prints "fill 0.25".
					if (i.fillAmount < 1) r.Add("fill " + i.fillAmount.ToString("0.00", CultureInfo.InvariantCulture));
					if (!i.enabled) r.Add("hidden");
				}
				else if (c is SpriteRenderer && ((SpriteRenderer)c).enabled && ((SpriteRenderer)c).sprite != null) r.Add("sprite " + ((SpriteRenderer)c).sprite.name + " at " + g.transform.position.x.ToString("0.00", CultureInfo.InvariantCulture) + "," + g.transform.position.y.ToString("0.00", CultureInfo.InvariantCulture));
				else if (c is Button && !((Button)c).interactable) r.Add("locked");
				else if (c is Animation && ((Animation)c).Playing != null) r.Add("playing " + ((Animation)c).Playing);
				else if (c is AudioSource && ((AudioSource)c).isPlaying) r.Add("sound " + ((AudioSource)c).clip.name + " volume " + ((AudioSource)c).volume.ToString("0.00", CultureInfo.InvariantCulture));
			}
			return r.Count == 0 ? "" : ": " + string.Join(", ", r);
		}

		// ------------------------------------------------------------ call and set
		void Call(string[] w)
		{
			// The form is "call path Component.Method args...". The component is found by its
			// short type name, and the method is the first, public or not, static or instance,
			// whose name and parameter count match the arguments.
			GameObject g = Resolve(w[1]);
			string[] cm = w[2].Split('.');
			Component c = g.GetComponents<Component>().FirstOrDefault(x => x.GetType().Name == cm[0]);
			if (c == null) throw new ArgumentException(w[1] + " has no " + cm[0]);
			string[] args = w.Skip(3).ToArray();
			MethodInfo m = c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
				.FirstOrDefault(x => x.Name == cm[1] && x.GetParameters().Length == args.Length);
			if (m == null) throw new ArgumentException(cm[0] + " has no " + cm[1] + " taking " + args.Length);
			ParameterInfo[] ps = m.GetParameters();
			object[] values = new object[args.Length];
			for (int i = 0; i < args.Length; i++) values[i] = Value(args[i], ps[i].ParameterType);
			// Static methods are invoked with no target.
			object r = m.Invoke(m.IsStatic ? null : c, values);
			// A returned IEnumerator is started as a coroutine on the component, so its steps run
			// during the settle that follows; other non-void results are printed.
			if (r is System.Collections.IEnumerator) ((MonoBehaviour)c).StartCoroutine((System.Collections.IEnumerator)r);
			else if (m.ReturnType != typeof(void)) print(cm[1] + " returned " + r);
		}

		/// <summary>
		/// Converts one command word to a parameter or member type. For Unity object types the word
		/// is an object path: the GameObject itself or its component of that type.
		/// </summary>
		static object Value(string s, Type t)
		{
			if (typeof(UnityEngine.Object).IsAssignableFrom(t))
			{
				GameObject g = Resolve(s);
				return t == typeof(GameObject) ? (object)g : g.GetComponent(t);
			}
			if (t == typeof(string)) return s;
			// bool.Parse takes "true" or "False" in any case, and Enum.Parse takes a member name.
			// Anything else goes through Convert.ChangeType, so "3" becomes an int.
			if (t == typeof(bool)) return bool.Parse(s);
			if (t.IsEnum) return Enum.Parse(t, s);
			return Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
		}

		void Set(string[] w)
		{
			GameObject g = Resolve(w[1]);
			string[] cm = w[2].Split('.');
			Component c = g.GetComponents<Component>().FirstOrDefault(x => x.GetType().Name == cm[0]);
			if (c == null) throw new ArgumentException(w[1] + " has no " + cm[0]);
			// The remaining words are rejoined with single spaces, so "set Name InputField.text
			// Bob Smith" sets "Bob Smith"; extra spaces survive only inside quotes.
			string value = string.Join(" ", w.Skip(3));
			// A public property is tried first, then a public field.
			PropertyInfo p = c.GetType().GetProperty(cm[1]);
			if (p != null) p.SetValue(c, Value(value, p.PropertyType));
			else
			{
				FieldInfo f = c.GetType().GetField(cm[1]);
				if (f == null) throw new ArgumentException(cm[0] + " has no " + cm[1]);
				f.SetValue(c, Value(value, f.FieldType));
			}
			// After an InputField is set, its end-edit listeners fire with the new text, as they
			// would after typing.
			if (c is InputField) ((InputField)c).onEndEdit.Invoke(((InputField)c).text);
		}

		// ------------------------------------------------------------ pointer
		static PointerEventData Pointer(GameObject g)
		{
			// The event sits at the object's world position, with the object as both the pressed
			// and the entered target.
			return new PointerEventData { position = g.transform.position, pressPosition = g.transform.position, pointerEnter = g, pointerPress = g };
		}

		/// <summary>Sends an event to every handler on the first object, up from the target, that has one (as Unity's
		/// ExecuteHierarchy); nothing under a CanvasGroup that blocks no raycasts is reached.</summary>
		static GameObject Send<T>(GameObject target, Action<T> call) where T : class
		{
			// If the target or any ancestor has a CanvasGroup that blocks no raycasts, nothing is
			// sent and null is returned.
			for (Transform t = target.transform; t != null; t = t.parent)
			{
				CanvasGroup g = t.GetComponent<CanvasGroup>();
				if (g != null && !g.blocksRaycasts) return null;
			}
			for (Transform t = target.transform; t != null; t = t.parent)
			{
				// Disabled or inactive Behaviours are skipped, while other components count as
				// handlers. The search stops at the first object with any handler and returns that
				// object.
				T[] handlers = t.gameObject.GetComponents<Component>().Where(c => c is T && (!(c is Behaviour) || ((Behaviour)c).isActiveAndEnabled)).Cast<T>().ToArray();
				if (handlers.Length == 0) continue;
				foreach (T h in handlers)
				{
					// A throwing handler is logged so the other handlers on the object still run.
					try { call(h); } catch (Exception e) { Debug.LogException(e); }
				}
				return t.gameObject;
			}
			return null;
		}

		static void Click(GameObject g)
		{
			if (!g.activeInHierarchy) throw new ArgumentException(g.name + " is not active");
			PointerEventData e = Pointer(g);
			// Down, one frame, then up and click: the order of a real tap.
			Send<IPointerDownHandler>(g, h => h.OnPointerDown(e));
			Step();
			Send<IPointerUpHandler>(g, h => h.OnPointerUp(e));
			Send<IPointerClickHandler>(g, h => h.OnPointerClick(e));
		}

		/// <summary>
		/// The offset is split into six equal moves, one frame each; "drag X 60 0" moves 10 per
		/// step. Input is fed the same positions so code that polls the mouse sees the motion, and
		/// the drag ends before the pointer is released.
		/// </summary>
		static void Drag(GameObject g, float dx, float dy)
		{
			if (!g.activeInHierarchy) throw new ArgumentException(g.name + " is not active");
			const int steps = 6;
			PointerEventData e = Pointer(g);
			Input.MouseDown(e.position);
			Send<IPointerDownHandler>(g, h => h.OnPointerDown(e));
			e.dragging = true;
			e.pointerDrag = g;
			Send<IBeginDragHandler>(g, h => h.OnBeginDrag(e));
			for (int i = 0; i < steps; i++)
			{
				Step();
				e.delta = new Vector2(dx / steps, dy / steps);
				e.position = e.position + e.delta;
				Input.MouseMove(e.position);
				Send<IDragHandler>(g, h => h.OnDrag(e));
			}
			Step();
			Input.MouseUp(e.position);
			Send<IEndDragHandler>(g, h => h.OnEndDrag(e));
			Send<IPointerUpHandler>(g, h => h.OnPointerUp(e));
		}

		/// <summary>
		/// Unlike Drag, this has no active check and no pointer down, and the whole distance is
		/// covered in one drag event. After that the target is entered, one frame passes, and then
		/// come the drop, the end of the drag and the exit.
		/// </summary>
		static void Drop(GameObject from, GameObject to)
		{
			PointerEventData e = Pointer(from);
			e.pointerDrag = from;
			Send<IBeginDragHandler>(from, h => h.OnBeginDrag(e));
			Step();
			e.dragging = true;
			e.delta = (Vector2)(to.transform.position - from.transform.position);
			e.position = to.transform.position;
			Send<IDragHandler>(from, h => h.OnDrag(e));
			Send<IPointerEnterHandler>(to, h => h.OnPointerEnter(e));
			Step();
			Send<IDropHandler>(to, h => h.OnDrop(e));
			Send<IEndDragHandler>(from, h => h.OnEndDrag(e));
			Send<IPointerExitHandler>(to, h => h.OnPointerExit(e));
		}

		/// <summary>The mouse down at the first point, through the others (a frame each), up at the last.</summary>
		static void Touch(string[] points)
		{
			// Each point is either "x,y" or an object path, e.g. "touch 0,0 Player". Every point
			// after the first gets a move and two frames.
			Vector3[] p = points.Select(Point).ToArray();
			Input.MouseDown(p[0]);
			Step();
			for (int i = 1; i < p.Length; i++) { Input.MouseMove(p[i]); Step(); Step(); }
			Input.MouseUp(p[p.Length - 1]);
			Step();
			Settle();
		}

		static Vector3 Point(string s)
		{
			string[] xy = s.Split(',');
			// The word is read as coordinates only when it has exactly two comma parts and the
			// first parses; otherwise it is resolved as a path, and z is always 0.
			if (xy.Length == 2 && float.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out float x))
				return new Vector3(x, Float(xy[1]), 0);
			Vector3 w = Resolve(s).transform.position;
			return new Vector3(w.x, w.y, 0);
		}

		static void Key(string name)
		{
			// The name must be a KeyCode member such as Escape; Enum.Parse here is case-sensitive.
			// The key goes to Input.ReleaseKey, then one frame and a settle follow.
			KeyCode k = (KeyCode)Enum.Parse(typeof(KeyCode), name);
			Input.ReleaseKey(k);
			Step();
			Settle();
		}
	}
}

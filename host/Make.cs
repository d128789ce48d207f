// What Unity's scene and prefab files would hold, made in code: objects, UI, menus, placeholder art and sound.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	public static class Make
	{
		/// <summary>A plain object under a parent.</summary>
		public static GameObject Obj(string name, Transform parent = null, bool active = true)
		{
			GameObject g = new GameObject(name);
			if (parent != null) g.transform.SetParent(parent, false);
			if (!active) g.SetActive(false);
			return g;
		}

		/// <summary>A UI object with a RectTransform of the given size.</summary>
		public static GameObject UI(string name, Transform parent, float width = 100, float height = 100, bool active = true)
		{
			GameObject g = Obj(name, parent, active);
			RectTransform r = g.AddComponent<RectTransform>();
			r.sizeDelta = new Vector2(width, height);
			return g;
		}

		public static T Add<T>(GameObject g, Action<T> set) where T : Component { T c = g.AddComponent<T>(); set(c); return c; }

		public static Text Text(string name, Transform parent, string text = "", bool active = true)
		{
			Text t = UI(name, parent, 160, 40, active).AddComponent<Text>();
			t.text = text;
			return t;
		}

		/// <summary>A text whose name is its language key, added to the texts a scene translates (ChangeTexts fills it).</summary>
		public static Text Label(string key, Transform parent, List<Text> texts)
		{
			Text t = Text(key, parent, key);
			texts.Add(t);
			return t;
		}

		public static Image Image(string name, Transform parent, Sprite sprite = null, bool active = true)
		{
			Image i = UI(name, parent, 100, 100, active).AddComponent<Image>();
			i.sprite = sprite;
			return i;
		}

		/// <summary>A button whose onClick calls a method by name on a target, as a scene wires it.</summary>
		public static Button Button(string name, Transform parent, UnityEngine.Object target, string method, object argument = null, bool active = true)
		{
			GameObject g = UI(name, parent, 120, 60, active);
			g.AddComponent<Image>();
			Button b = g.AddComponent<Button>();
			if (target != null)
			{
				if (argument == null) b.onClick.AddPersistentListener(target, method);
				else b.onClick.AddPersistentListener(target, method, argument);
			}
			return b;
		}

		/// <summary>A shop pop-up's pack buttons, count of them: button i calls method(i) and holds the pack's Amount and Price texts.</summary>
		public static void Packs(Transform parent, UnityEngine.Object target, string name, string method, int count, out Text[] amounts, out Text[] prices)
		{
			amounts = new Text[count];
			prices = new Text[count];
			for (int i = 0; i < count; i++)
			{
				Button b = Button(name + i, parent, target, method, i);
				amounts[i] = Text("Amount", b.transform);
				prices[i] = Text("Price", b.transform);
			}
		}

		static readonly Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();

		/// <summary>A blank placeholder sprite named after its role (a plain square of pixels).</summary>
		public static Sprite Sprite(string role, int size = 8)
		{
			Sprite s;
			if (sprites.TryGetValue(role + "#" + size, out s)) return s;
			Texture2D t = new Texture2D(size, size) { name = role };
			Color[] px = new Color[size * size];
			for (int i = 0; i < px.Length; i++) px[i] = Color.white;
			t.SetPixels(px);
			s = UnityEngine.Sprite.Create(t, new Rect(0, 0, size, size), new Vector2(0.5f, 0.5f));
			s.name = role;
			sprites[role + "#" + size] = s;
			return s;
		}

		public static Sprite[] Sprites(string role, int count, int size = 8)
		{
			Sprite[] r = new Sprite[count];
			for (int i = 0; i < count; i++) r[i] = Sprite(role + i, size);
			return r;
		}

		/// <summary>A silent placeholder clip named after its role.</summary>
		public static AudioClip Clip(string role, float length = 0.5f)
		{
			return AudioClip.Create(role, (int)(length * 44100), 1, 44100, false);
		}

		/// <summary>A Menu: its RectTransform, an Animator whose close clip ends in ResetObject, and the Menu script.</summary>
		public static GameObject Menu(string name, Transform parent, bool active = false)
		{
			GameObject g = UI(name, parent, 720, 1280, active);
			Animator a = g.AddComponent<Animator>();
			a.AddEvent("IsOpen=false", 0.3f, "ResetObject");
			g.AddComponent<Menu>();
			return g;
		}

		public static ParticleSystem Particles(string name, Transform parent, float duration = 1, bool playOnAwake = true)
		{
			GameObject g = Obj(name, parent);
			ParticleSystem p = g.AddComponent<ParticleSystem>();
			p.duration = duration;
			p.playOnAwake = playOnAwake;
			return p;
		}

		/// <summary>A particle effect prefab (Instantiate copies it; it ends after its duration).</summary>
		public static GameObject ParticlesPrefab(string role, float duration = 1)
		{
			return Engine.MakePrefab(Particles(role, null, duration).gameObject);
		}

		/// <summary>An object made as a prefab asset: outside the scene, copied by Instantiate.</summary>
		public static GameObject Prefab(string name)
		{
			return Engine.MakePrefab(new GameObject(name));
		}

		/// <summary>An audio source with a placeholder clip.</summary>
		public static AudioSource Audio(GameObject g, string role, float length = 0.5f, bool playOnAwake = false)
		{
			AudioSource s = g.AddComponent<AudioSource>();
			s.clip = Clip(role, length);
			s.playOnAwake = playOnAwake;
			return s;
		}
	}
}

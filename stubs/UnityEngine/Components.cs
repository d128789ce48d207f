// Stand-in for the Unity engine's built-in components: Animator and Animation (with the clip events the
// host attaches), ParticleSystem, AudioSource/AudioClip/AudioListener, Camera, 2D colliders and
// Physics2D.Raycast, renderers, Material, Texture2D (a real pixel array), Sprite, Canvas and CanvasGroup.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>An event of an animation clip: after a delay it calls a method by name on the object's scripts.</summary>
	public class ClipEvent
	{
		public float delay;
		public string method;
		public object argument;
	}

	public class Animator : Behaviour
	{
		[NonSerialized] readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
		/// <summary>Clip events by what starts the clip: "Param=true", "Param=false", a trigger's name, or "" for the
		/// entry state (fires when the object becomes active).</summary>
		public Dictionary<string, List<ClipEvent>> clipEvents = new Dictionary<string, List<ClipEvent>>();
		static readonly Dictionary<int, string> hashes = new Dictionary<int, string>();

		public void AddEvent(string startedBy, float delay, string method, object argument = null)
		{
			if (!clipEvents.ContainsKey(startedBy)) clipEvents[startedBy] = new List<ClipEvent>();
			clipEvents[startedBy].Add(new ClipEvent { delay = delay, method = method, argument = argument });
		}

		public static int StringToHash(string name)
		{
			int h = 0;
			foreach (char c in name) h = unchecked(h * 31 + c);
			hashes[h] = name;
			return h;
		}
		static string Name(int hash) { string n; return hashes.TryGetValue(hash, out n) ? n : hash.ToString(); }

		public bool GetBool(string name) { bool v; return bools.TryGetValue(name, out v) && v; }
		public void SetBool(string name, bool value)
		{
			if (GetBool(name) == value) return;
			bools[name] = value;
			if (isActiveAndEnabled) Fire(name + "=" + (value ? "true" : "false"), name);
		}
		public void SetTrigger(int hash) { SetTrigger(Name(hash)); }
		public void SetTrigger(string name)
		{
			if (isActiveAndEnabled) Fire(name, name);
		}

		void Fire(string key, string parameter)
		{
			Engine.CancelScheduled(this, "param:" + parameter);
			List<ClipEvent> list;
			if (!clipEvents.TryGetValue(key, out list)) return;
			foreach (ClipEvent e in list)
				Engine.Schedule(this, e.delay, () => { if (isActiveAndEnabled) gameObject.SendMessage(e.method, e.argument); }, "param:" + parameter);
		}

		internal override void OnEngineEnable() { if (enabled) Fire("", ""); }
		internal override void OnEngineDisable()
		{
			// the controller returns to its entry state and default parameters, as Unity's does on disable
			bools.Clear();
			Engine.CancelScheduled(this, null);
		}
	}

	/// <summary>The legacy Animation: a clip plays for the length the host gave it, then stops; its events fire on the way.</summary>
	public class Animation : Behaviour
	{
		public string clip = "";
		public bool playAutomatically = true;
		public Dictionary<string, float> clipLengths = new Dictionary<string, float>();
		public Dictionary<string, List<ClipEvent>> clipEvents = new Dictionary<string, List<ClipEvent>>();
		[NonSerialized] string playing;
		[NonSerialized] double endsAt;

		public void AddClip(string name, float length, bool isDefault = false)
		{
			clipLengths[name] = length;
			if (isDefault || clip == "") clip = name;
		}
		public void AddEvent(string clipName, float time, string method, object argument = null)
		{
			if (!clipEvents.ContainsKey(clipName)) clipEvents[clipName] = new List<ClipEvent>();
			clipEvents[clipName].Add(new ClipEvent { delay = time, method = method, argument = argument });
		}

		public bool isPlaying { get { return playing != null && Engine.time < endsAt - 1e-9; } }
		public string Playing { get { return isPlaying ? playing : null; } }

		public bool Play() { return Play(clip); }
		public bool Play(string name)
		{
			float length;
			if (name == null || !clipLengths.TryGetValue(name, out length) || !isActiveAndEnabled) return false;
			Stop();
			playing = name;
			endsAt = Engine.time + length;
			List<ClipEvent> list;
			if (clipEvents.TryGetValue(name, out list))
				foreach (ClipEvent e in list)
					Engine.Schedule(this, e.delay, () => { if (isActiveAndEnabled && playing == name) gameObject.SendMessage(e.method, e.argument); }, "clip");
			return true;
		}
		public void Stop() { playing = null; Engine.CancelScheduled(this, "clip"); }
		public void Rewind() { if (playing != null) endsAt = Engine.time + clipLengths[playing]; }
		public void Rewind(string name) { if (playing == name) Rewind(); }
		/// <summary>
		/// Does nothing in this stub, whereas Unity's Sample applies the animation's current state
		/// to the object.
		/// </summary>
		public void Sample() { }

		internal override void OnEngineEnable() { if (playAutomatically && enabled) Play(); }
		internal override void OnEngineDisable() { Stop(); }
	}

	/// <summary>A particle system: alive for its duration after Play or Emit (for ever while looping and playing).</summary>
	public class ParticleSystem : Component
	{
		public float duration = 1;
		public bool loop;
		public bool playOnAwake = true;
		[NonSerialized] double aliveUntil = -1;
		[NonSerialized] bool playingValue;

		public void Play() { Play(true); }
		public void Play(bool withChildren)
		{
			playingValue = true;
			aliveUntil = Engine.time + duration;
			if (withChildren) foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>()) if (p != this) p.Play(false);
		}
		/// <summary>
		/// The count is ignored: this only extends the time the system stays alive, while Unity
		/// emits that many particles.
		/// </summary>
		public void Emit(int count) { aliveUntil = Math.Max(aliveUntil, Engine.time + duration); }
		public bool IsAlive() { return IsAlive(true); }
		/// <summary>
		/// withChildren is ignored here and only this system's own state counts, whereas Unity also
		/// reports the system as alive when any child system is alive.
		/// </summary>
		public bool IsAlive(bool withChildren) { return (playingValue && loop) || Engine.time < aliveUntil; }
		internal override void OnEngineEnable() { if (playOnAwake) Play(false); }
	}

	public class AudioClip : Object
	{
		public float length;
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, length = (float)lengthSamples / frequency };
		}
	}

	public static class AudioListener { public static float volume = 1; }

	/// <summary>An audio source: playing for its clip's length (not while looping or after Stop).</summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1, pitch = 1, panStereo;
		public bool mute, loop, playOnAwake = true, ignoreListenerVolume;
		public int priority = 128;
		[NonSerialized] double endsAt = -1;
		[NonSerialized] bool playingValue;

		public bool isPlaying { get { return playingValue && clip != null && (loop || Engine.unscaledTime < endsAt); } }
		public void Play()
		{
			playingValue = true;
			endsAt = Engine.unscaledTime + (clip == null ? 0 : clip.length / Math.Max(0.01f, Math.Abs(pitch)));
		}
		public void Stop() { playingValue = false; }
		internal override void OnEngineEnable() { if (playOnAwake && enabled && clip != null) Play(); }
		internal override void OnEngineDisable() { Stop(); }
	}

	/// <summary>The camera: screen points are world points (the host feeds input in world units).</summary>
	public class Camera : Behaviour
	{
		public static Camera main
		{
			get
			{
				// When no camera is tagged MainCamera, this stub returns any camera it finds,
				// whereas Unity's Camera.main gives null.
				Camera[] all = Object.FindObjectsOfType<Camera>();
				return all.FirstOrDefault(c => c.tag == "MainCamera") ?? all.FirstOrDefault();
			}
		}
		/// <summary>
		/// Returns the point unchanged, whereas Unity converts screen coordinates to world space
		/// through the camera's projection.
		/// </summary>
		public Vector3 ScreenToWorldPoint(Vector3 p) { return p; }
	}

	public class Collider2D : Behaviour
	{
		public Vector2 offset;
		internal virtual bool Contains(Vector2 p) { return false; }
	}
	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = new Vector2(1, 1);
		internal override bool Contains(Vector2 p)
		{
			Vector3 s = transform.lossyScale, c = transform.position + new Vector3(offset.x * s.x, offset.y * s.y, 0);
			return Math.Abs(p.x - c.x) <= Math.Abs(size.x * s.x) / 2 && Math.Abs(p.y - c.y) <= Math.Abs(size.y * s.y) / 2;
		}
	}
	public class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;
		internal override bool Contains(Vector2 p)
		{
			Vector3 s = transform.lossyScale, c = transform.position + new Vector3(offset.x * s.x, offset.y * s.y, 0);
			float r = radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
			return (p - (Vector2)c).magnitude <= r;
		}
	}

	public struct RaycastHit2D
	{
		public Collider2D collider;
		public Vector2 point;
		public Transform transform { get { return collider == null ? null : collider.transform; } }
		public static implicit operator bool(RaycastHit2D h) { return h.collider != null; }
	}

	public static class Physics2D
	{
		/// <summary>Hits the active, enabled collider whose world area holds the origin (the board's touches are points).</summary>
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
		{
			// The direction is ignored and only a collider whose area holds the origin is hit,
			// taking the first one found, whereas Unity casts a ray along the direction and
			// returns the nearest hit.
			foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>())
				if (c.enabled && c.Contains(origin)) return new RaycastHit2D { collider = c, point = origin };
			return new RaycastHit2D();
		}
	}

	public class Material : Object
	{
		public Vector2 mainTextureScale = Vector2.one, mainTextureOffset;
		public Color color = Color.white;
		public Texture mainTexture;
		public Material() { }
		public Material(Material source) { mainTextureScale = source.mainTextureScale; mainTextureOffset = source.mainTextureOffset; color = source.color; mainTexture = source.mainTexture; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		[NonSerialized] Material instance;
		public Material sharedMaterial;
		public Material material
		{
			get { if (instance == null) instance = sharedMaterial == null ? new Material() : new Material(sharedMaterial); return instance; }
			set { instance = value; }
		}
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class LineRenderer : Renderer
	{
		public Vector3[] positions = new Vector3[0];
		public float startWidth = 1, endWidth = 1;
		public Color startColor = Color.white, endColor = Color.white;
		public int positionCount { get { return positions.Length; } set { Array.Resize(ref positions, value); } }
		public void SetVertexCount(int count) { positionCount = count; }
		public void SetPosition(int index, Vector3 p) { positions[index] = p; }
		public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
		public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
	}

	public class Texture : Object
	{
		public virtual int width { get; protected set; }
		public virtual int height { get; protected set; }
	}

	/// <summary>A texture with a real pixel array, row by row from the bottom.</summary>
	public class Texture2D : Texture
	{
		Color[] pixels;
		public Texture2D(int width, int height) { this.width = width; this.height = height; pixels = new Color[width * height]; }
		public Color[] GetPixels() { return (Color[])pixels.Clone(); }
		public Color[] GetPixels(int x, int y, int w, int h)
		{
			Color[] r = new Color[w * h];
			for (int j = 0; j < h; j++) for (int i = 0; i < w; i++) r[j * w + i] = pixels[(y + j) * width + x + i];
			return r;
		}
		public void SetPixels(Color[] colors)
		{
			if (colors.Length != pixels.Length) throw new ArgumentException("Array size must be width*height");
			Array.Copy(colors, pixels, pixels.Length);
		}
		public void SetPixels(int x, int y, int w, int h, Color[] colors)
		{
			if (x < 0 || y < 0 || x + w > width || y + h > height) throw new ArgumentException("Texture rectangle is out of bounds");
			for (int j = 0; j < h; j++) for (int i = 0; i < w; i++) pixels[(y + j) * width + x + i] = colors[j * w + i];
		}
		/// <summary>
		/// Empty here, whereas Unity's Apply uploads the changed pixels to the GPU.
		/// </summary>
		public void Apply() { }
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Rect textureRect { get { return rect; } }
		public Vector2 pivot { get; private set; }
		public float pixelsPerUnit { get; private set; }
		/// <summary>
		/// The bounds are always centred on the origin and ignore the pivot, whereas Unity offsets
		/// the bounds' centre by the pivot.
		/// </summary>
		public Bounds bounds { get { return new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0.2f)); } }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100); }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			return new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit, name = texture == null ? "" : texture.name };
		}
	}

	public class Canvas : Behaviour
	{
		public Camera worldCamera;
	}

	public class CanvasGroup : Component
	{
		public float alpha = 1;
		public bool blocksRaycasts = true, interactable = true;
	}
}

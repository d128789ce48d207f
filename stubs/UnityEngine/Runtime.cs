// Stand-in for the Unity engine's runtime services: yield instructions, Time, Input, Debug, Application
// (scene loading, the data folder, URLs, quitting), Resources, TextAsset, Screen and the Android bridge
// (which throws, as Unity does off Android).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public class AsyncOperation : YieldInstruction
	{
		public float progress { get; internal set; }
		public bool isDone { get; internal set; }
		public bool allowSceneActivation = true;
	}

	public static class Time
	{
		public static float timeScale = 1;
		public static float deltaTime { get { return Engine.FrameTime * timeScale; } }
		public static float unscaledDeltaTime { get { return Engine.FrameTime; } }
	}

	public enum KeyCode
	{
		Delete, Escape,
		Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5,
		B, C, D, E, F, G, K, M, N, O, P, Q, V, W, X, Y, Z,
		UpArrow, DownArrow
	}

	/// <summary>Input as the host feeds it: a press or release lasts one frame, a held button until released.</summary>
	public static class Input
	{
		static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();
		static bool mouseDown, mouseHeld, mouseUp;
		public static Vector3 mousePosition;

		public static bool GetKeyUp(KeyCode k) { return up.Contains(k); }
		public static bool GetMouseButtonDown(int b) { return b == 0 && mouseDown; }
		public static bool GetMouseButton(int b) { return b == 0 && mouseHeld; }
		public static bool GetMouseButtonUp(int b) { return b == 0 && mouseUp; }

		public static void ReleaseKey(KeyCode k) { up.Add(k); }
		public static void MouseDown(Vector3 p) { mousePosition = p; mouseDown = mouseHeld = true; }
		public static void MouseMove(Vector3 p) { mousePosition = p; }
		public static void MouseUp(Vector3 p) { mousePosition = p; mouseHeld = false; mouseUp = true; }
		internal static void EndFrame() { up.Clear(); mouseDown = mouseUp = false; }
		internal static void Clear() { EndFrame(); mouseHeld = false; }
	}

	public static class Debug
	{
		/// <summary>Where the log goes: standard output unless the host or a test points it elsewhere.</summary>
		public static Action<string> output = Console.WriteLine;
		/// <summary>Every error and exception logged since the last clear.</summary>
		public static readonly List<string> errors = new List<string>();
		public static void Log(object message) { output(message == null ? "Null" : message.ToString()); }
		public static void LogError(object message) { errors.Add(message + ""); output("Error: " + message); }
		public static void LogException(Exception e)
		{
			errors.Add(e.ToString());
			output("Exception: " + e.GetType().Name + ": " + e.Message + Environment.NewLine + e.StackTrace);
		}
	}

	public static class Application
	{
		public static bool quitRequested;
		public static int targetFrameRate = -1;

		/// <summary>The player's data folder: GAME_DATA_PATH when set, else a folder in the user's local data.</summary>
		public static string persistentDataPath
		{
			get
			{
				string p = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
				if (string.IsNullOrEmpty(p)) p = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ChainMatch");
				Directory.CreateDirectory(p);
				return p;
			}
		}

		public static int loadedLevel { get { return Engine.loadedSceneIndex; } }
		public static string loadedLevelName { get { return Engine.loadedSceneName; } }
		public static void LoadLevel(string name) { Engine.RequestScene(name, null); }
		public static void LoadLevel(int index) { Engine.RequestScene(Engine.SceneName(index) ?? "#" + index, null); }
		public static AsyncOperation LoadLevelAsync(string name)
		{
			AsyncOperation op = new AsyncOperation();
			Engine.RequestScene(name, op);
			return op;
		}
		public static AsyncOperation LoadLevelAsync(int index) { return LoadLevelAsync(Engine.SceneName(index) ?? "#" + index); }
		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
		public static void Quit() { quitRequested = true; Debug.Log("Application.Quit"); }
	}

	public class TextAsset : Object
	{
		readonly string content;
		public TextAsset(string text) { content = text; }
		public string text { get { return content; } }
	}

	/// <summary>Resources.Load: what the host registered under a path (prefabs), else a TextAsset read from
	/// Assets/Resources/&lt;path&gt;.txt under the Unity project root (the working folder); null when there is none.</summary>
	public static class Resources
	{
		internal static readonly Dictionary<string, Object> prefabs = new Dictionary<string, Object>();

		public static void Register(string path, Object asset)
		{
			if (asset is GameObject) Engine.MakePrefab((GameObject)asset);
			prefabs[path] = asset;
		}

		public static Object Load(string path)
		{
			Object o;
			if (prefabs.TryGetValue(path, out o)) return o;
			string file = Path.Combine("Assets", "Resources", path + ".txt");
			if (File.Exists(file)) return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
			return null;
		}
		public static Object Load(string path, Type type)
		{
			Object o = Load(path);
			return o != null && type.IsInstanceOfType(o) ? o : null;
		}
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
	}

	public static class Screen
	{
		public static int width = 720, height = 1280;
		public static int sleepTimeout = SleepTimeout.SystemSetting;
	}
	public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }
	public static class SystemInfo { public static int systemMemorySize { get { return 2048; } } }
	public static class QualitySettings { public static int masterTextureLimit; }

	/// <summary>The Android bridge: off Android, Unity throws on every use.</summary>
	public class AndroidJavaObject : IDisposable
	{
		protected AndroidJavaObject() { throw new Exception("AndroidJavaObject: Java classes are only available on Android"); }
		public void Call(string method, params object[] args) { }
		public void Dispose() { }
	}
	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base() { }
		public T GetStatic<T>(string field) { return default(T); }
	}
}

// The game imports UnityEngine.SceneManagement but calls nothing in it; a namespace exists only if it holds a type.
namespace UnityEngine.SceneManagement
{
	internal static class NamespaceMarker { }
}

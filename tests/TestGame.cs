// Test helpers: a fresh run of the program (statics as at start, an empty data folder), the host's own
// scenes and commands in-process, and what they printed.
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	public class TestGame : IDisposable
	{
		public readonly string DataPath;
		public readonly StringBuilder Log = new StringBuilder();
		public Host.Session Session;

		/// <summary>A fresh run: a new, empty data folder and every static as the program starts with it.</summary>
		public TestGame()
		{
			// A new folder for each run keeps saved data from passing between tests.
			DataPath = Path.Combine(Path.GetTempPath(), "chainmatch-test-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(DataPath);
			Restart();
		}

		/// <summary>A new run of the program on the same data folder.</summary>
		public void Restart()
		{
			Environment.SetEnvironmentVariable("GAME_DATA_PATH", DataPath);
			Environment.CurrentDirectory = Path.Combine(Host.Game.RepositoryRoot(), "src");
			Statics.Restore();
			// Errors from an earlier run are cleared so AssertNoErrors sees only this run.
			Debug.errors.Clear();
			Debug.output = s => Log.AppendLine(s);
			Session = new Host.Session(s => Log.AppendLine(s));
		}

		/// <summary>Starts the program at a scene and runs its first seconds.</summary>
		public void Start(string scene, float seconds = 0)
		{
			Host.Game.Boot(scene);
			// With no seconds the scene is booted but no time runs.
			if (seconds > 0) Engine.Run(seconds);
		}

		/// <summary>Runs the commands, one a line; returns what they printed.</summary>
		public string Run(params string[] commands)
		{
			// Only what these commands print is returned, not the earlier log.
			int from = Log.Length;
			foreach (string c in commands) Session.Execute(c);
			return Log.ToString(from, Log.Length - from);
		}

		/// <summary>A fresh run of a player past the first run (no intro or help), with levels 1, 2, ... saved in these
		/// states: the program restarted on that saved data, no scene started yet.</summary>
		public static TestGame Player(params int[] levelStates)
		{
			TestGame game = new TestGame();
			PreviewLabs.PlayerPrefs.SetInt("FirstTime", 0);
			for (int i = 0; i < levelStates.Length; i++) PreviewLabs.PlayerPrefs.SetInt((i + 1).ToString(), levelStates[i]);
			// The data must reach the folder before Restart puts the in-memory statics back.
			PreviewLabs.PlayerPrefs.Flush();
			game.Restart();
			return game;
		}

		/// <summary>The same player, on the map after its first second.</summary>
		public static TestGame PlayerOnTheMap(params int[] levelStates)
		{
			TestGame game = Player(levelStates);
			game.Start("MapScene", 1);
			return game;
		}

		public static GameObject Find(string path) { return Host.Session.Find(path); }

		/// <summary>The open menu of the canvas's MenuManager.</summary>
		public static string CurrentMenu(string canvas = "Canvas") { return Find(canvas).GetComponent<MenuManager>().CurrentMenu.name; }

		public static string Text(string path) { return Find(path).GetComponent<Text>().text; }

		/// <summary>The object is there and active in the hierarchy.</summary>
		public static bool Active(string path) { GameObject g = Find(path); return g != null && g.activeInHierarchy; }

		/// <summary>No exception or error was logged.</summary>
		public void AssertNoErrors() { Assert.True(Debug.errors.Count == 0, string.Join("\n", Debug.errors) + "\n" + Log); }

		/// <summary>The statics of the game and the stand-ins as the program starts with them, kept before any test
		/// changes them and put back for each new run (arrays copied).</summary>
		static class Statics
		{
			static readonly List<(FieldInfo, object)> initial = new List<(FieldInfo, object)>();

			static Statics()
			{
				foreach (Assembly a in new[] { typeof(ProfileManager).Assembly, typeof(GameObject).Assembly })
					foreach (Type t in a.GetTypes().Where(t => !t.ContainsGenericParameters))
					{
						// Class constructors run first, so the kept values are the initialised
						// ones.
						RuntimeHelpers.RunClassConstructor(t.TypeHandle);
						foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
							if (!f.IsLiteral && !f.IsInitOnly) initial.Add((f, Copy(f.GetValue(null))));
					}
			}

			/// <summary>
			/// Arrays are cloned when kept and again when put back, so a test writing into an
			/// array's slots does not change the kept copy.
			/// </summary>
			static object Copy(object v) { return v is Array ? ((Array)v).Clone() : v; }

			public static void Restore() { foreach ((FieldInfo f, object v) in initial) f.SetValue(null, Copy(v)); }
		}

		public void Dispose()
		{
			Engine.Reset();
			Debug.output = Console.WriteLine;
			// A folder still in use is left behind rather than failing the test.
			try { Directory.Delete(DataPath, true); } catch (IOException) { }
		}
	}
}

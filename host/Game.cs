// The host's part at start: the working folder (the Unity project root, src/), the prefabs that
// Resources.Load names, and a builder for each scene in build order.
using System;
using System.IO;
using UnityEngine;

namespace Host
{
	public static class Game
	{
		public static readonly string[] Scenes = { "IntroScene", "MapScene", "GameScene", "LevelEditor" };

		/// <summary>The repository's root: the folder above this program that holds src/Game.csproj.</summary>
		public static string RepositoryRoot()
		{
			foreach (string start in new[] { Environment.CurrentDirectory, AppContext.BaseDirectory })
				for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
					if (File.Exists(Path.Combine(d.FullName, "src", "Game.csproj"))) return d.FullName;
			throw new InvalidOperationException("src/Game.csproj not found above " + Environment.CurrentDirectory);
		}

		/// <summary>A fresh engine with the prefabs and scenes registered, started at a scene.</summary>
		public static void Boot(string scene)
		{
			Environment.CurrentDirectory = Path.Combine(RepositoryRoot(), "src");
			Engine.Reset();
			Engine.Build(Prefabs.Register);
			Engine.RegisterScene("IntroScene", IntroScene.Build);
			Engine.RegisterScene("MapScene", MapScene.Build);
			Engine.RegisterScene("GameScene", GameScene.Build);
			Engine.RegisterScene("LevelEditor", EditorScene.Build);
			Engine.LoadScene(scene);
			Engine.Step();
		}
	}
}

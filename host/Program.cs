// The program: starts at IntroScene (or the scene named as the argument) and reads the player's commands,
// one a line, from standard input.
using System;
using UnityEngine;

namespace Host
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			string scene = args.Length > 0 ? args[0] : "IntroScene";
			if (Array.IndexOf(Game.Scenes, scene) < 0) { Console.Error.WriteLine("unknown scene " + scene + "; scenes: " + string.Join(", ", Game.Scenes)); return 2; }
			Game.Boot(scene);
			Session session = new Session(Console.WriteLine);
			bool echo = Console.IsInputRedirected;
			string line;
			while (!Application.quitRequested && (line = Console.ReadLine()) != null)
			{
				if (echo && line.Trim().Length > 0) Console.WriteLine("> " + line);
				if (!session.Execute(line)) break;
			}
			return 0;
		}
	}
}

// The prefabs that Resources.Load names: the managers, the empty CoinsManager, and each character's
// <name>0..<name>4 (placeholder sprites and an Animator).
using System.IO;
using UnityEngine;

namespace Host
{
	public static class Prefabs
	{
		public static void Register()
		{
			Manager<GlobalVariables>("GlobalVariables");
			Manager<ProfileManager>("ProfileManager");
			Manager<QuitManager>("QuitManager");
			Manager<SoundManager>("SoundManager");
			Manager<LanguageManager>("LanguageManager");
			Manager<ZenvirixCMS>("ZenvirixCMS");
			Resources.Register("CoinsManager", Make.Prefab("CoinsManager"));
			for (int i = 0; File.Exists("Assets/Resources/Characters/Character_" + i + ".txt"); i++)
			{
				string name = File.ReadAllText("Assets/Resources/Characters/Character_" + i + ".txt").Split('\n')[1].Trim();
				for (int look = 0; look < 5; look++) Character(name + look);
			}
		}

		static void Manager<T>(string name) where T : Component
		{
			GameObject g = Make.Prefab(name);
			g.AddComponent<T>();
			Resources.Register(name, g);
		}

		/// <summary>A character's look: an Animator (Collect, Shoot, Happy) and its body parts' sprites.</summary>
		static void Character(string name)
		{
			GameObject g = Make.Prefab(name);
			g.AddComponent<Animator>();
			foreach (string part in new[] { "Body", "Head", "Tail" })
				Make.Obj(part, g.transform).AddComponent<SpriteRenderer>().sprite = Make.Sprite(name + "_" + part, 16);
			Resources.Register(name, g);
		}
	}
}

using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

// The game's texts in the chosen language, from Resources/Languages/<code>.txt.
// A language file has one "key=value" a line; empty lines and lines starting with '#' are skipped,
// and "\n" in a value stands for a line break. Keys: help0.., characterName0..14, level, hint0..,
// and the names of the Text objects that ChangeTexts translates.
// The statics load the chosen language on first use, so they work before the prefab exists.
public class LanguageManager : MonoBehaviour {

	private const int numberOfCharacterNames = 15;

	private static Dictionary<string, string> texts;
	private static string[] helpTexts;
	private static string[] characterNames;
	private static string levelText;
	private static string[] hints;

	public static string[] help {
		get { Ready (); return helpTexts; }
	}

	public static string[] characterName {
		get { Ready (); return characterNames; }
	}

	public static string level {
		get { Ready (); return levelText; }
	}

	void Awake () {
		name = GetType().ToString();
		DontDestroyOnLoad (gameObject);
		Ready ();
	}

	public static string GetHint () {
		Ready ();
		if (hints.Length == 0) {
			return string.Empty;
		}
		return hints[Random.Range (0, hints.Length)];
	}

	public static bool CheckLanguage (string code) {
		return LoadFile (code) != null;
	}

	public static void LoadLanguage (string code) {
		if (!Load (code)) {
			Debug.Log ("No language file for " + code);
			return;
		}
		PreviewLabs.PlayerPrefs.SetString ("ChosenLanguage", code);
		PreviewLabs.PlayerPrefs.Flush ();
	}

	// Each Text shows the string whose key is the Text object's name; a name with no string is left alone.
	public static void ChangeTexts (Text[] allTexts) {
		Ready ();
		if (allTexts == null) {
			return;
		}
		for (int i = 0; i < allTexts.Length; i++) {
			if (allTexts[i] != null) {
				string _value;
				if (texts.TryGetValue (allTexts[i].name, out _value)) {
					allTexts[i].text = _value;
				}
			}
		}
	}

	private static void Ready () {
		if (texts == null) {
			string _code = PreviewLabs.PlayerPrefs.GetString ("ChosenLanguage", "en");
			if (!Load (_code) && !Load ("en")) {
				Debug.Log ("No language file found");
				Fill (new Dictionary<string, string> ());
			}
		}
	}

	private static TextAsset LoadFile (string code) {
		if (string.IsNullOrEmpty (code)) {
			return null;
		}
		return Resources.Load ("Languages/" + code) as TextAsset;
	}

	private static bool Load (string code) {
		TextAsset _file = LoadFile (code);
		if (_file == null) {
			return false;
		}
		Fill (Parse (_file.text));
		return true;
	}

	private static Dictionary<string, string> Parse (string content) {
		Dictionary<string, string> _texts = new Dictionary<string, string> ();
		string[] _lines = content.Split ('\n');
		for (int i = 0; i < _lines.Length; i++) {
			string _line = _lines[i].TrimEnd ('\r');
			if (_line.Length == 0 || _line[0] == '#') {
				continue;
			}
			int _split = _line.IndexOf ('=');
			if (_split < 1) {
				continue;
			}
			_texts[_line.Substring (0, _split).Trim ()] = _line.Substring (_split + 1).Replace ("\\n", "\n");
		}
		return _texts;
	}

	private static void Fill (Dictionary<string, string> newTexts) {
		texts = newTexts;

		helpTexts = Numbered ("help");
		hints = Numbered ("hint");

		characterNames = new string[numberOfCharacterNames];
		for (int i = 0; i < numberOfCharacterNames; i++) {
			characterNames[i] = Get ("characterName" + i.ToString(), string.Empty);
		}

		levelText = Get ("level", "Level");
	}

	// key0, key1, ... up to the first missing number
	private static string[] Numbered (string key) {
		List<string> _list = new List<string> ();
		string _value;
		while (texts.TryGetValue (key + _list.Count.ToString(), out _value)) {
			_list.Add (_value);
		}
		return _list.ToArray ();
	}

	private static string Get (string key, string fallback) {
		string _value;
		if (texts.TryGetValue (key, out _value)) {
			return _value;
		}
		return fallback;
	}
}

// Stand-in for PreviewLabs.PlayerPrefs, the file-backed PlayerPrefs replacement the game saves its progress with.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace PreviewLabs
{
	// Values are kept in memory by key, each with its type (int, float, string or bool).
	// Flush writes them to PlayerPrefs.txt in UnityEngine.Application.persistentDataPath;
	// the file is read on first use, and read again whenever that path has changed since.
	// Reading a key with another type's getter gives the getter's default.
	public static class PlayerPrefs
	{
		const string FileName = "PlayerPrefs.txt";

		static Dictionary<string, object> values = new Dictionary<string, object>();
		static string loadedFrom; // the folder the values were read from; null before first use

		public static bool HasKey(string key)
		{
			Load();
			return values.ContainsKey(key);
		}

		public static void DeleteKey(string key)
		{
			Load();
			values.Remove(key);
		}

		public static void DeleteAll()
		{
			Load();
			values.Clear();
		}

		public static int GetInt(string key)
		{
			return GetInt(key, 0);
		}

		public static int GetInt(string key, int defaultValue)
		{
			return Get(key, defaultValue);
		}

		public static void SetInt(string key, int value)
		{
			Set(key, value);
		}

		public static float GetFloat(string key)
		{
			return GetFloat(key, 0f);
		}

		public static float GetFloat(string key, float defaultValue)
		{
			return Get(key, defaultValue);
		}

		public static void SetFloat(string key, float value)
		{
			Set(key, value);
		}

		public static string GetString(string key)
		{
			return GetString(key, "");
		}

		public static string GetString(string key, string defaultValue)
		{
			return Get(key, defaultValue);
		}

		public static void SetString(string key, string value)
		{
			Set(key, value ?? "");
		}

		public static bool GetBool(string key, bool defaultValue)
		{
			return Get(key, defaultValue);
		}

		public static void SetBool(string key, bool value)
		{
			Set(key, value);
		}

		// Writes every value to the file.
		public static void Flush()
		{
			Load();
			string folder = loadedFrom;
			if (folder.Length > 0)
				Directory.CreateDirectory(folder);
			StringBuilder text = new StringBuilder();
			foreach (KeyValuePair<string, object> pair in values)
			{
				text.Append(TypeCode(pair.Value)).Append('\t')
					.Append(Escape(pair.Key)).Append('\t')
					.Append(Escape(Format(pair.Value))).Append('\n');
			}
			File.WriteAllText(Path.Combine(folder, FileName), text.ToString(), new UTF8Encoding(false));
		}

		static T Get<T>(string key, T defaultValue)
		{
			Load();
			object value;
			if (values.TryGetValue(key, out value) && value is T)
				return (T)value;
			return defaultValue;
		}

		static void Set(string key, object value)
		{
			Load();
			values[key] = value;
		}

		// Reads the file of the current persistentDataPath, unless the values already come from there.
		static void Load()
		{
			string folder = UnityEngine.Application.persistentDataPath ?? "";
			if (folder == loadedFrom)
				return;
			values = new Dictionary<string, object>();
			loadedFrom = folder;
			string path = Path.Combine(folder, FileName);
			if (!File.Exists(path))
				return;
			foreach (string line in File.ReadAllText(path, Encoding.UTF8).Split('\n'))
			{
				string[] parts = line.Split('\t');
				if (parts.Length != 3)
					continue; // empty or damaged line
				object value = Parse(parts[0], Unescape(parts[2]));
				if (value != null)
					values[Unescape(parts[1])] = value;
			}
		}

		static string TypeCode(object value)
		{
			if (value is int) return "int";
			if (value is float) return "float";
			if (value is bool) return "bool";
			return "string";
		}

		static string Format(object value)
		{
			if (value is float)
				return ((float)value).ToString("R", CultureInfo.InvariantCulture);
			if (value is int)
				return ((int)value).ToString(CultureInfo.InvariantCulture);
			if (value is bool)
				return (bool)value ? "true" : "false";
			return (string)value;
		}

		// The value of a line of the file, or null when the line can't be read.
		static object Parse(string type, string text)
		{
			switch (type)
			{
				case "int":
					int i;
					if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
						return i;
					return null;
				case "float":
					float f;
					if (float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out f))
						return f;
					return null;
				case "bool":
					if (text == "true") return true;
					if (text == "false") return false;
					return null;
				case "string":
					return text;
				default:
					return null;
			}
		}

		// Backslash, tab, line feed and carriage return are written as \\, \t, \n and \r.
		static string Escape(string text)
		{
			StringBuilder result = new StringBuilder(text.Length);
			foreach (char c in text)
			{
				switch (c)
				{
					case '\\': result.Append("\\\\"); break;
					case '\t': result.Append("\\t"); break;
					case '\n': result.Append("\\n"); break;
					case '\r': result.Append("\\r"); break;
					default: result.Append(c); break;
				}
			}
			return result.ToString();
		}

		static string Unescape(string text)
		{
			StringBuilder result = new StringBuilder(text.Length);
			for (int i = 0; i < text.Length; i++)
			{
				char c = text[i];
				if (c != '\\' || i + 1 == text.Length)
				{
					result.Append(c);
					continue;
				}
				i++;
				switch (text[i])
				{
					case 't': result.Append('\t'); break;
					case 'n': result.Append('\n'); break;
					case 'r': result.Append('\r'); break;
					default: result.Append(text[i]); break;
				}
			}
			return result.ToString();
		}
	}
}

// Stand-in for the Unity engine (UnityEngine): PlayerPrefs kept in Engine.DataPath/PlayerPrefs.txt (one "type<TAB>key<TAB>value" line each).
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		internal static Dictionary<string, object> prefs;
		static string FilePath => Path.Combine(Engine.DataPath ?? "", "PlayerPrefs.txt");

		static Dictionary<string, object> Prefs
		{
			get
			{
				if (prefs != null) return prefs;
				prefs = new Dictionary<string, object>();
				if (File.Exists(FilePath))
					foreach (var line in File.ReadAllLines(FilePath))
					{
						var p = line.Split('\t');
						if (p.Length != 3) continue;
						string key = Unescape(p[1]), v = Unescape(p[2]);
						var c = CultureInfo.InvariantCulture;
						prefs[key] = p[0] == "i" ? int.Parse(v, c) : p[0] == "f" ? float.Parse(v, c) : (object)v;
					}
				return prefs;
			}
		}

		static T Get<T>(string key, T defaultValue) => Prefs.TryGetValue(key, out var v) && v is T t ? t : defaultValue;
		/// <summary>
		/// Writes the file on every change, while Unity keeps changes in memory until Save or quit.
		/// </summary>
		static void Set(string key, object value) { Prefs[key] = value; Save(); }

		public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);
		public static float GetFloat(string key, float defaultValue = 0f) => Get(key, defaultValue);
		public static string GetString(string key, string defaultValue = "") => Get(key, defaultValue);
		public static void SetInt(string key, int value) => Set(key, value);
		public static void SetFloat(string key, float value) => Set(key, value);
		public static void SetString(string key, string value) => Set(key, value ?? "");
		public static bool HasKey(string key) => Prefs.ContainsKey(key);
		public static void DeleteKey(string key) { Prefs.Remove(key); Save(); }

		public static void Save()
		{
			var sb = new StringBuilder();
			foreach (var pair in Prefs)
			{
				string type = pair.Value is int ? "i" : pair.Value is float ? "f" : "s";
				string v = pair.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : pair.Value is int i ? i.ToString(CultureInfo.InvariantCulture) : (string)pair.Value;
				sb.Append(type).Append('\t').Append(Escape(pair.Key)).Append('\t').Append(Escape(v)).Append('\n');
			}
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
			File.WriteAllText(FilePath, sb.ToString());
		}

		static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
		static string Unescape(string s)
		{
			var sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
				char c = s[++i];
				sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
			}
			return sb.ToString();
		}
	}
}

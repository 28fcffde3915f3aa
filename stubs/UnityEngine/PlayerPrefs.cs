// Stand-in for UnityEngine's PlayerPrefs (kept in prefs.txt in Application.persistentDataPath).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		// key -> value (int, float or string)
		static readonly Dictionary<string, object> s_Values = new Dictionary<string, object>();
		internal const string FileName = "prefs.txt";

		internal static string FilePath { get { return Path.Combine(Application.persistentDataPath, FileName); } }

		public static void SetInt(string key, int value) { s_Values[key] = value; }
		public static void SetFloat(string key, float value) { s_Values[key] = value; }
		public static void SetString(string key, string value) { s_Values[key] = value ?? ""; }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { object v; return s_Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue; }
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue) { object v; return s_Values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { object v; return s_Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue; }
		public static bool HasKey(string key) { return s_Values.ContainsKey(key); }
		public static void DeleteKey(string key) { s_Values.Remove(key); }
		public static void DeleteAll() { s_Values.Clear(); }

		// one line a key: <escaped key>\t<i|f|s>\t<escaped value>
		public static void Save()
		{
			// Saving writes prefs.txt under Application.persistentDataPath as tab-separated text,
			// whereas Unity keeps prefs in a platform store, such as the registry on Windows or a
			// plist on macOS.
			try
			{
				Directory.CreateDirectory(Application.persistentDataPath);
				StringBuilder sb = new StringBuilder();
				List<string> keys = new List<string>(s_Values.Keys);
				keys.Sort(StringComparer.Ordinal);
				foreach (string k in keys)
				{
					object v = s_Values[k];
					string type = v is int ? "i" : v is float ? "f" : "s";
					string text = v is float ? ((float)v).ToString("R", CultureInfo.InvariantCulture) : v is int ? ((int)v).ToString(CultureInfo.InvariantCulture) : (string)v;
					sb.Append(Escape(k)).Append('\t').Append(type).Append('\t').Append(Escape(text)).Append('\n');
				}
				File.WriteAllText(FilePath, sb.ToString());
			}
			catch (Exception e) { Debug.LogError("PlayerPrefs.Save: " + e.Message); }
		}

		/// <summary>
		/// Prefs stay empty until this runs. It clears memory and rereads the file, whereas Unity's
		/// prefs can be read at once with no load call.
		/// </summary>
		internal static void Load()
		{
			s_Values.Clear();
			string path = FilePath;
			if (!File.Exists(path)) return;
			foreach (string line in File.ReadAllLines(path))
			{
				string[] parts = line.Split('\t');
				if (parts.Length != 3) continue;
				string key = Unescape(parts[0]), text = Unescape(parts[2]);
				if (parts[1] == "i") { int i; if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out i)) s_Values[key] = i; }
				else if (parts[1] == "f") { float f; if (float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out f)) s_Values[key] = f; }
				else s_Values[key] = text;
			}
		}

		static string Escape(string s)
		{
			return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
		}
		static string Unescape(string s)
		{
			StringBuilder sb = new StringBuilder(s.Length);
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if (c == '\\' && i + 1 < s.Length)
				{
					char n = s[++i];
					sb.Append(n == 't' ? '\t' : n == 'n' ? '\n' : n == 'r' ? '\r' : n);
				}
				else sb.Append(c);
			}
			return sb.ToString();
		}
	}
}

// Stand-in for UnityEngine's Resources (text assets read from Resources/ beside the program).
using System;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly string[] s_Extensions = { ".xml", ".txt", ".json", ".bytes", ".csv" };

		public static Object Load(string path) { return Load(path, typeof(TextAsset)); }
		public static Object Load(string path, Type systemTypeInstance)
		{
			if (path == null) return null;
			// Only TextAsset loads; Unity also loads textures, prefabs and other assets.
			if (systemTypeInstance != null && !systemTypeInstance.IsAssignableFrom(typeof(TextAsset))) return null;
			string dir = Path.Combine(AppContext.BaseDirectory, "Resources");
			foreach (string ext in s_Extensions)
			{
				string file = Path.Combine(dir, path + ext);
				if (File.Exists(file)) return new TextAsset(File.ReadAllText(file), Path.GetFileName(path));
			}
			return null;
		}
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
	}

	public class TextAsset : Object
	{
		string m_Text;
		public TextAsset() : this("") { }
		public TextAsset(string text) { m_Text = text ?? ""; m_Name = ""; }
		internal TextAsset(string text, string name) { m_Text = text ?? ""; m_Name = name; }
		public string text { get { return m_Text; } }
		/// <summary>
		/// Re-encodes the text; Unity returns the file's raw bytes.
		/// </summary>
		public byte[] bytes { get { return System.Text.Encoding.UTF8.GetBytes(m_Text); } }
		public override string ToString() { return m_Text; }
	}
}

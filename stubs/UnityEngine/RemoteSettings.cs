// Stand-in for Unity Remote Settings (UnityEngine.RemoteSettings): the values its operator sets are read from remote-settings.txt at the top of the server folder (one KEY=VALUE a line); Completed is raised once on the frame after the first handler subscribes; a key the file does not hold (or no file) gives the default passed.
using System;
using System.Collections.Generic;
using System.IO;
using StandIn.Plugins;

namespace UnityEngine
{
	public static class RemoteSettings
	{
		const string FileName = "remote-settings.txt";

		static Action<bool, bool, int> completed;
		static readonly Dictionary<string, string> values = new Dictionary<string, string>();

		// Handler arguments: (wasUpdatedFromServer, settingsChanged, serverResponse).
		public static event Action<bool, bool, int> Completed
		{
			add
			{
				completed += value;
				PluginDriver driver = PluginDriver.Get();
				if (driver.remoteSettingsScheduled) return;
				driver.remoteSettingsScheduled = true;
				PluginDriver.NextFrame(() =>
				{
					bool fromServer = Load();
					Debug.Log("[RemoteSettings] completed (" + (fromServer ? values.Count + " values from " + FileName : "defaults") + ")");
					if (completed != null) completed(fromServer, fromServer, 0);
				});
			}
			remove { completed -= value; }
		}

		// Reads the server folder's file; false when there is none.
		static bool Load()
		{
			values.Clear();
			string folder = StandIn.Engine.ServerFolder;
			string file = folder == null ? null : Path.Combine(folder, FileName);
			if (file == null || !File.Exists(file)) return false;
			foreach (string line in File.ReadAllLines(file))
			{
				int eq = line.IndexOf('=');
				if (eq > 0) values[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
			}
			return true;
		}

		public static int GetInt(string key, int defaultValue)
		{
			string s;
			int v;
			return values.TryGetValue(key, out s) && int.TryParse(s, out v) ? v : defaultValue;
		}

		public static bool GetBool(string key, bool defaultValue)
		{
			string s;
			bool v;
			return values.TryGetValue(key, out s) && bool.TryParse(s, out v) ? v : defaultValue;
		}
	}
}

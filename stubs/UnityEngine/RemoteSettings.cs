// Stand-in for Unity Remote Settings (UnityEngine.RemoteSettings): no server; Completed is raised once on the frame after the first handler subscribes, and every getter returns the default given.
using System;
using StandIn.Plugins;

namespace UnityEngine
{
	public static class RemoteSettings
	{
		static Action<bool, bool, int> completed;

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
					Debug.Log("[RemoteSettings] completed (defaults)");
					if (completed != null) completed(false, false, 0);
				});
			}
			remove { completed -= value; }
		}

		public static int GetInt(string key, int defaultValue) { return defaultValue; }

		public static bool GetBool(string key, bool defaultValue) { return defaultValue; }
	}
}

// Stand-in helper for the plug-in stand-ins (ads, store, remote settings): a hidden, kept object that runs their next-frame calls and coroutines.
using System;
using System.Collections;
using UnityEngine;

namespace StandIn.Plugins
{
	public class PluginDriver : MonoBehaviour
	{
		static PluginDriver current;

		// Set when RemoteSettings.Completed has been scheduled for this driver (one per start of the engine).
		public bool remoteSettingsScheduled;

		public static PluginDriver Get()
		{
			if (current == null)
			{
				GameObject go = new GameObject("[PluginDriver]");
				UnityEngine.Object.DontDestroyOnLoad(go);
				current = go.AddComponent<PluginDriver>();
			}
			return current;
		}

		// Runs the action on the next frame.
		public static void NextFrame(Action action)
		{
			Get().StartCoroutine(Later(action));
		}

		static IEnumerator Later(Action action)
		{
			yield return null;
			action();
		}
	}
}

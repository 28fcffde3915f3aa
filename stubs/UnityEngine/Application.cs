// Stand-in for UnityEngine's Application (an Android player whose data lives in the host's save folder).
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16
	}

	public static class Application
	{
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static bool isEditor { get { return false; } }
		public static bool isMobilePlatform { get { return true; } }
		public static string persistentDataPath { get { return Path.GetFullPath(StandIn.Engine.SavePath ?? "save"); } }
		public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }
		public static string streamingAssetsPath { get { return Path.Combine(dataPath, "StreamingAssets"); } }
		public static string version { get { return "1.0"; } }
		public static string identifier { get { return "com.standin.game"; } }
		public static int targetFrameRate { get; set; }
		/// <summary>
		/// OpenURL and Quit only print, and Quit sets a flag; Unity opens the link and closes the
		/// player.
		/// </summary>
		public static void OpenURL(string url) { Console.WriteLine("[OpenURL] " + url); }
		public static void Quit() { Console.WriteLine("[Quit]"); StandIn.Engine.QuitRequested = true; }
	}
}

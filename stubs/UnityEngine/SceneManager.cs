// Stand-in for UnityEngine.SceneManagement (scenes are built by the host's registered builders).
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		internal string m_Name;
		public string name { get { return m_Name; } }
		public bool isLoaded { get { return m_Name != null; } }
		public int buildIndex { get { return -1; } }
	}

	public enum LoadSceneMode { Single = 0, Additive = 1 }

	public static class SceneManager
	{
		internal static string s_ActiveName = "";
		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

		public static void LoadScene(string sceneName) { StandIn.Engine.RequestScene(sceneName); }
		/// <summary>
		/// The mode is ignored; Unity's Additive loads alongside open scenes instead of replacing
		/// them.
		/// </summary>
		public static void LoadScene(string sceneName, LoadSceneMode mode) { StandIn.Engine.RequestScene(sceneName); }
		public static Scene GetActiveScene() { return new Scene { m_Name = s_ActiveName }; }

		internal static void RaiseLoaded(string name)
		{
			UnityAction<Scene, LoadSceneMode> h = sceneLoaded;
			if (h == null) return;
			try { h(new Scene { m_Name = name }, LoadSceneMode.Single); }
			catch (System.Exception e) { Debug.LogException(e); }
		}
	}
}

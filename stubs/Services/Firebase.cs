// Stand-in for the Firebase SDK (Firebase, Firebase.Analytics): dependencies are reported available; analytics events print.
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase
{
	public enum DependencyStatus { Available }

	public class FirebaseApp
	{
		public static Task<DependencyStatus> CheckAndFixDependenciesAsync()
		{
			return Task.FromResult(DependencyStatus.Available);
		}
	}
}

namespace Firebase.Analytics
{
	public static class FirebaseAnalytics
	{
		public static void SetAnalyticsCollectionEnabled(bool enabled) { Debug.Log("[Firebase] analytics collection " + (enabled ? "on" : "off")); }

		public static void LogEvent(string name) { Debug.Log("[Firebase] event " + name); }
	}
}

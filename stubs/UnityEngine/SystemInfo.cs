// Stand-in for UnityEngine's SystemInfo (a fixed device).
namespace UnityEngine
{
	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier { get { return "5d3c7a1e-9b2f-4e60-a8d4-000000000001"; } }
		public static string deviceModel { get { return "StandIn Device"; } }
		public static string operatingSystem { get { return "Android OS 10 / API-29"; } }
	}
}

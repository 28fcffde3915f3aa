// Stand-in for UnityEngine's QualitySettings.
namespace UnityEngine
{
	public static class QualitySettings
	{
		public static int vSyncCount { get; set; }
	}
}

// Stand-in for the Google Mobile Ads SDK (GoogleMobileAds.Api): Initialize prints; the banner position enum.
using UnityEngine;

namespace GoogleMobileAds.Api
{
	public enum AdPosition { Top, Bottom, TopLeft, TopRight, BottomLeft, BottomRight }

	public static class MobileAds
	{
		public static void Initialize(string appId) { Debug.Log("[Ads] MobileAds.Initialize(" + appId + ")"); }
	}
}

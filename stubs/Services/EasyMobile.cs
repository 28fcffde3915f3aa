// Stand-in for the EasyMobile plug-in (advertising part): ads load at once and, when shown, report shown and completed/closed on the next frame.
using System;
using System.Collections;
using System.Collections.Generic;
using StandIn.Plugins;
using UnityEngine;

namespace EasyMobile
{
	public sealed class AdLocation
	{
		/// <summary>
		/// Only this one location exists here, while EasyMobile's AdLocation offers many predefined
		/// locations and can also make one from a name.
		/// </summary>
		public static readonly AdLocation Default = new AdLocation("Default");

		readonly string name;

		AdLocation(string name) { this.name = name; }

		public override string ToString() { return name; }
	}

	public enum AdNetwork { TapJoy }

	public enum InterstitialAdNetwork { MoPub, TapJoy }

	public enum RewardedAdNetwork { MoPub, TapJoy }

	public enum BannerAdPosition { Top, Bottom, TopLeft, TopRight, BottomLeft, BottomRight }

	public class BannerAdSize
	{
	}

	public class TapJoyPlacementSettings
	{
		public string InterstitialPlacement = "";
		public string RewardedVideoPlacement = "";
		public Dictionary<string, string> CustomInterstitialPlacements = new Dictionary<string, string>();
		public Dictionary<string, string> CustomRewardedVideoPlacements = new Dictionary<string, string>();
	}

	public class AdSettings
	{
		public TapJoyPlacementSettings TapJoyPlacements = new TapJoyPlacementSettings();
		public bool TapJoyAutoReconnect;
		public float TapJoyAutoReconnectInterval = 10f;
	}

	public interface IAdClient
	{
		AdNetwork Network { get; }
		bool SupportBannerAds { get; }
		bool SupportInterstitialAds { get; }
		bool SupportRewardedAds { get; }

		event Action<InterstitialAdNetwork, AdLocation> InterstitialAdCompleted;
		event Action<RewardedAdNetwork, AdLocation> RewardedAdSkipped;
		event Action<RewardedAdNetwork, AdLocation> RewardedAdCompleted;
		event Action<InterstitialAdNetwork, AdLocation, string> CustomInterstitialAdCompleted;
		event Action<RewardedAdNetwork, AdLocation, string> CustomRewardedAdSkipped;
		event Action<RewardedAdNetwork, AdLocation, string> CustomRewardedAdCompleted;

		void Init(AdSettings settings);
		bool IsReady();

		void ShowBannerAd(BannerAdPosition position, BannerAdSize size);
		void HideBannerAd();
		void DestroyBannerAd();
		bool IsInterstitialAdReady(AdLocation location);
		void LoadInterstitialAd(AdLocation location);
		void ShowInterstitialAd(AdLocation location);
		bool IsRewardedAdReady(AdLocation location);
		void LoadRewardedAd(AdLocation location);
		void ShowRewardedAd(AdLocation location);

		void ShowBannerAd(BannerAdPosition position, BannerAdSize size, string key);
		void HideBannerAd(string key);
		void DestroyBannerAd(string key);
		void LoadInterstitialAd(AdLocation location, string key);
		bool IsInterstitialAdReady(AdLocation location, string key);
		void ShowInterstitialAd(AdLocation location, string key);
		void LoadRewardedAd(AdLocation location, string key);
		bool IsRewardedAdReady(AdLocation location, string key);
		void ShowRewardedAd(AdLocation location, string key);
	}

	// The MoPub client behind Advertising. One interstitial and one rewarded slot; a key only names the ad unit.
	public class MoPubClientImpl
	{
		public event Action<string> OnInterstitialLoadedEvent;
		public event Action<string, string> OnInterstitialFailedEvent;
		public event Action<string> OnInterstitialShownEvent;
		public event Action<string> OnInterstitialClickedEvent;
		public event Action<string> OnInterstitialDismissedEvent;
		public event Action<string> OnInterstitialExpiredEvent;

		public event Action<string> OnRewardedVideoLoadedEvent;
		public event Action<string, string> OnRewardedVideoFailedEvent;
		public event Action<string> OnRewardedVideoExpiredEvent;
		public event Action<string> OnRewardedVideoShownEvent;
		public event Action<string> OnRewardedVideoClickedEvent;
		public event Action<string, string> OnRewardedVideoFailedToPlayEvent;
		public event Action<string, string, float> OnRewardedVideoReceivedRewardEvent;
		public event Action<string> OnRewardedVideoClosedEvent;

		bool interstitialReady, rewardedReady;

		static string Unit(string kind, string key) { return string.IsNullOrEmpty(key) ? kind : kind + ":" + key; }

		public void LoadInterstitialAd(AdLocation location, string key)
		{
			string unit = Unit("interstitial", key);
			Debug.Log("[Ads] load " + unit);
			// Loading needs no network and never fails, so the failed and expired events are never
			// raised here, though a real ad network can fail to fill.
			interstitialReady = true;
			PluginDriver.NextFrame(() => { if (OnInterstitialLoadedEvent != null) OnInterstitialLoadedEvent(unit); });
		}

		/// <summary>
		/// Location and key are ignored: one flag serves every interstitial unit, so loading under
		/// one key makes all keys report ready.
		/// </summary>
		public bool IsInterstitialAdReady(AdLocation location, string key) { return interstitialReady; }

		public void LoadRewardedAd(AdLocation location, string key)
		{
			string unit = Unit("rewarded", key);
			Debug.Log("[Ads] load " + unit);
			rewardedReady = true;
			PluginDriver.NextFrame(() => { if (OnRewardedVideoLoadedEvent != null) OnRewardedVideoLoadedEvent(unit); });
		}

		public bool IsRewardedAdReady(AdLocation location, string key) { return rewardedReady; }

		internal void ShowInterstitial()
		{
			if (!interstitialReady) { Debug.Log("[Ads] show interstitial: not loaded"); return; }
			Debug.Log("[Ads] show interstitial");
			interstitialReady = false;
			// No ad is displayed and nothing waits for the user; clicked is never raised, and
			// dismissal follows the show within the same frame.
			PluginDriver.NextFrame(() =>
			{
				if (OnInterstitialShownEvent != null) OnInterstitialShownEvent("interstitial");
				if (OnInterstitialDismissedEvent != null) OnInterstitialDismissedEvent("interstitial");
				Advertising.RaiseInterstitialCompleted();
			});
		}

		internal void ShowRewarded()
		{
			if (!rewardedReady) { Debug.Log("[Ads] show rewarded: not loaded"); return; }
			Debug.Log("[Ads] show rewarded");
			rewardedReady = false;
			// The reward is always granted and RewardedAdSkipped is never raised, so the path
			// where a player closes a rewarded video early cannot occur here.
			PluginDriver.NextFrame(() =>
			{
				if (OnRewardedVideoShownEvent != null) OnRewardedVideoShownEvent("rewarded");
				if (OnRewardedVideoReceivedRewardEvent != null) OnRewardedVideoReceivedRewardEvent("rewarded", "reward", 1f);
				if (OnRewardedVideoClosedEvent != null) OnRewardedVideoClosedEvent("rewarded");
				Advertising.RaiseRewardedCompleted();
			});
		}
	}

	public static class Advertising
	{
		static MoPubClientImpl moPubClient;

		public static MoPubClientImpl MoPubClient
		{
			get { if (moPubClient == null) moPubClient = new MoPubClientImpl(); return moPubClient; }
		}

		public static event Action<InterstitialAdNetwork, AdLocation> InterstitialAdCompleted;
		public static event Action<RewardedAdNetwork, AdLocation> RewardedAdCompleted;
		public static event Action<RewardedAdNetwork, AdLocation> RewardedAdSkipped;

		public static void LoadInterstitialAd() { MoPubClient.LoadInterstitialAd(AdLocation.Default, null); }
		public static bool IsInterstitialAdReady() { return MoPubClient.IsInterstitialAdReady(AdLocation.Default, null); }
		public static void ShowInterstitialAd() { MoPubClient.ShowInterstitial(); }
		public static void LoadRewardedAd() { MoPubClient.LoadRewardedAd(AdLocation.Default, null); }
		public static bool IsRewardedAdReady() { return MoPubClient.IsRewardedAdReady(AdLocation.Default, null); }
		public static void ShowRewardedAd() { MoPubClient.ShowRewarded(); }

		internal static void RaiseInterstitialCompleted()
		{
			if (InterstitialAdCompleted != null) InterstitialAdCompleted(InterstitialAdNetwork.MoPub, AdLocation.Default);
		}

		internal static void RaiseRewardedCompleted()
		{
			if (RewardedAdCompleted != null) RewardedAdCompleted(RewardedAdNetwork.MoPub, AdLocation.Default);
		}
	}
}

namespace EasyMobile.Internal
{
	public static class Helper
	{
		public static void RunCoroutine(IEnumerator routine) { PluginDriver.Get().StartCoroutine(routine); }

		public static void EndCoroutine(IEnumerator routine) { PluginDriver.Get().StopCoroutine(routine); }
	}
}

// Stand-in for the Tapjoy SDK (TapjoyUnity): Connect succeeds; placements load at once and, when shown, report show and complete on the next frame.
using System;
using StandIn.Plugins;
using UnityEngine;

namespace TapjoyUnity
{
	public class TJActionRequest
	{
	}

	public static class Tapjoy
	{
		public static bool IsConnected { get; private set; }

		public static event Action OnConnectSuccess;
		public static event Action OnConnectFailure;
		public static event Action<string, int> OnAwardCurrencyResponse;
		public static event Action<string> OnAwardCurrencyResponseFailure;
		public static event Action<string, int> OnEarnedCurrency;
		public static event Action OnVideoStart;
		public static event Action OnVideoComplete;
		public static event Action<string> OnVideoError;

		public static void Connect()
		{
			Debug.Log("[Ads] Tapjoy connect");
			IsConnected = true;
			// IsConnected turns true before the success callback runs, and OnConnectFailure is
			// never raised, though the real SDK connects over the network and can fail.
			PluginDriver.NextFrame(() => { if (OnConnectSuccess != null) OnConnectSuccess(); });
		}

		internal static void RaiseVideo(bool start)
		{
			if (start) { if (OnVideoStart != null) OnVideoStart(); }
			else if (OnVideoComplete != null) OnVideoComplete();
		}
	}

	public class TJPlacement
	{
		public static event Action<TJPlacement> OnRequestSuccess;
		public static event Action<TJPlacement, string> OnRequestFailure;
		public static event Action<TJPlacement> OnContentReady;
		public static event Action<TJPlacement> OnContentShow;
		public static event Action<TJPlacement> OnContentDismiss;
		public static event Action<TJPlacement, TJActionRequest, string> OnPurchaseRequest;
		public static event Action<TJPlacement, TJActionRequest, string, int> OnRewardRequest;
		public static event Action<TJPlacement> OnVideoStart;
		public static event Action<TJPlacement> OnVideoComplete;
		public static event Action<TJPlacement, string> OnVideoError;

		readonly string name;
		bool contentReady;

		TJPlacement(string name) { this.name = name; }

		public static TJPlacement CreatePlacement(string placementName) { return new TJPlacement(placementName); }

		public string GetName() { return name; }

		public bool IsContentReady() { return contentReady; }

		public void RequestContent()
		{
			Debug.Log("[Ads] Tapjoy request " + name);
			contentReady = true;
			PluginDriver.NextFrame(() =>
			{
				if (OnRequestSuccess != null) OnRequestSuccess(this);
				if (OnContentReady != null) OnContentReady(this);
			});
		}

		public void ShowContent()
		{
			if (!contentReady) { Debug.Log("[Ads] Tapjoy show " + name + ": not loaded"); return; }
			Debug.Log("[Ads] Tapjoy show " + name);
			contentReady = false;
			// The whole show, from video start to dismiss, runs in one frame; OnRewardRequest and
			// the currency events are never raised here.
			PluginDriver.NextFrame(() =>
			{
				if (OnContentShow != null) OnContentShow(this);
				if (OnVideoStart != null) OnVideoStart(this);
				Tapjoy.RaiseVideo(true);
				if (OnVideoComplete != null) OnVideoComplete(this);
				Tapjoy.RaiseVideo(false);
				if (OnContentDismiss != null) OnContentDismiss(this);
			});
		}
	}
}

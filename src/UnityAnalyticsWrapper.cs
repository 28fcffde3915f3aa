/*
 * Sends custom analytics events through Unity Analytics, gated by a local switch and a remote
 * setting. Most events go out at once through TrackEvent, which does nothing while inactive.
 * Upsell events are instead queued in a list and sent together by SendAllCachedEvents. The boot
 * event gathers a snapshot from the connection, premium, date, character and AB-group helpers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Analytics;
using UnityEngine;

public static class UnityAnalyticsWrapper
{
	static bool IS_ENABLED = true;

	#region FireBaseRemoteValue

	private const bool DEFAULT_ANALYTICS_EVENTS_VALUE = true;
	private const string ANALYTICS_EVENTS_STRING = "UNITY_ANALYTICS_EVENTS_ACTIVE";

	/// <summary>
	/// Starts true and changes only when LoadRemoteValue reads the remote setting, which falls back
	/// to true if the key is absent.
	/// </summary>
	private static bool ARE_ANALYTICS_EVENTS_ACTIVE = DEFAULT_ANALYTICS_EVENTS_VALUE;

	public static bool IsActive()
	{
		return IS_ENABLED && ARE_ANALYTICS_EVENTS_ACTIVE;
	}

	public static void LoadRemoteValue()
	{
		ARE_ANALYTICS_EVENTS_ACTIVE = RemoteSettings.GetBool(ANALYTICS_EVENTS_STRING, DEFAULT_ANALYTICS_EVENTS_VALUE);
	}

	public static void SendAllCachedEvents()
	{
		SendAllCachedUpsellEvents();
	}
	
	public static void TrackEvent(string eventName)
	{
		if (!IsActive()) { return; }

		Analytics.CustomEvent(eventName);
	}
	
	public static void TrackEvent(string eventName, IDictionary<string, object> eventData)
	{
		if (!IsActive()) { return; }

		Analytics.CustomEvent(eventName, eventData);
	}

	public static void TrackEventWithMessage(string eventName, string message)
	{
		// The dictionary is built even when analytics are inactive; TrackEvent then drops it.
		Dictionary<string, object> eventData = new Dictionary<string, object>();
		eventData.Add("message", message);

		TrackEvent(eventName, eventData);
	}

	#endregion

	#region LEVEL EVENTS

	static Dictionary<string, LevelEventData> CACHED_LEVEL_EVENTS_DICT = new Dictionary<string, LevelEventData>();

	#endregion


	#region UPSELL EVENTS

	#region UPSELL CONFIG

	static string SHOW_UPSELL_EVENT = "upsell_show";
	static string CLICK_INFO_UPSELL_EVENT = "upsell_click_info";
	static string CLICK_SUBSCRIPTION_UPSELL_EVENT = "upsell_click_subscription";

	static List<UpsellEventData> CACHE_UPSELL_EVENTS_LIST = new List<UpsellEventData>();
	#endregion


	/// <summary>
	/// The three Cache methods only queue events; nothing is sent until SendAllCachedEvents or
	/// SendAllCachedUpsellEvents runs.
	/// </summary>
	public static void CacheShowUpsell(VIPUpsellAds.Type upsellType)
	{
		AddCachedUpsellEvent(new UpsellEventData(SHOW_UPSELL_EVENT, upsellType));
	}

	public static void CacheClickInfoUpsell(VIPUpsellAds.Type upsellType)
	{
		AddCachedUpsellEvent(new UpsellEventData(CLICK_INFO_UPSELL_EVENT, upsellType));
	}

	public static void CacheClickSubscriptionUpsell(VIPUpsellAds.Type upsellType, PremiumSubscription.Type subscriptionType)
	{
		AddCachedUpsellEvent(new SubscriptionUpsellEventData(CLICK_SUBSCRIPTION_UPSELL_EVENT, upsellType, subscriptionType));
	}

	private static void AddCachedUpsellEvent(UpsellEventData upsellEventData)
	{
		// Events created while inactive are discarded rather than queued.
		if(!IsActive()){ return; }

		CACHE_UPSELL_EVENTS_LIST.Add(upsellEventData);
	}
	
	public static void SendAllCachedUpsellEvents()
	{
		// If analytics become inactive after events were cached, the queue is kept rather than
		// cleared, until a later call finds them active.
		if(!IsActive()){ return; }
		if(!AreCachedUpsellEventsAvailable()){ return; }

		for (int i = 0; i < CACHE_UPSELL_EVENTS_LIST.Count; i++)
		{
			// Each entry builds its own payload through GetEventData.
			TrackEvent(CACHE_UPSELL_EVENTS_LIST[i].eventName, CACHE_UPSELL_EVENTS_LIST[i].GetEventData());
		}

		// Cleared only after every queued event has been passed to TrackEvent, so each is sent
		// once.
		CACHE_UPSELL_EVENTS_LIST.Clear();
	}
	
	private static bool AreCachedUpsellEventsAvailable()
	{
		return CACHE_UPSELL_EVENTS_LIST.Count > 0;
	}

	#endregion


	#region TROPHY EVENTS

	static string TROPHY_EVENT = "get_trophy";

	#endregion
	
	/// <summary>
	/// Trophy events go out at once through TrackEvent, with the day number and theme kept as
	/// strings.
	/// </summary>
	public static void TrackTrophyEvent(string trophyName, string dayNumber, string levelTheme)
	{
		Dictionary<string, object> eventData = new Dictionary<string, object>();
		eventData.Add("Trophy", trophyName);
		eventData.Add("DayNumber", dayNumber);
		eventData.Add("Theme", levelTheme);

		TrackEvent(TROPHY_EVENT, eventData);
	}
	

	#region CUSTOM EVENTS

	#region CONFIG

	static string BOOT_EVENT = "game_boot";
	static string LEVEL_START_EVENT = "level_start";
	static string LEVEL_WIN_EVENT = "level_win";
	static string LEVEL_QUIT_EVENT = "level_quit";

	#endregion
	
	public static void TrackBootEvent()
	{
		string connectionStatus = InternetConnection.GetStatusString();
		// Calling this before PremiumStatus.CheckPremiumReceipt logs a warning and may report
		// Basic or VIPSubscription for a premium player.
		string premiumStatus = PremiumStatus.GetCurrentStateString();
		string correctDate = DateCheck.GetStatusString();
		
		int cupsWon = CharacterManager.GetPlayerPrefsCurrentCups();
		int charactersUnlocked = CharacterManager.GetPlayerPrefsCharactersUnlocked();

		// Seconds since the app started, unaffected by time scale.
		float bootTime = Time.realtimeSinceStartup;
		
		string abGroupID = Globals.GetABGroupID();

		Dictionary<string, object> eventData = new Dictionary<string, object>();
		eventData.Add("ConnectionStatus", connectionStatus);
		eventData.Add("PremiumStatus", premiumStatus);
		eventData.Add("CorrectDate", correctDate);
		eventData.Add("CupsWon", cupsWon);
		eventData.Add("CharactersUnlocked", charactersUnlocked);
		eventData.Add("BootTime", bootTime);
		eventData.Add("ABGroupID", abGroupID);

		TrackEvent(BOOT_EVENT, eventData);
	}

	public static void TrackLevelStart(string levelName, string levelTheme, string loadedFrom, int startingCheckpoint, float timeToGameplay)
	{
		Dictionary<string, object> eventData = new Dictionary<string, object>();
		eventData.Add("LevelName", levelName);
		eventData.Add("LevelTheme", levelTheme);
		eventData.Add("LoadedFrom", loadedFrom);
		eventData.Add("StartingCheckpoint", startingCheckpoint);

		// loadedFrom must not be null, since Equals is called on it; TimeToGameplay is added only
		// for loads from "BOOT", so other level-start events omit the key.
		if(loadedFrom.Equals("BOOT"))
		{
			eventData.Add("TimeToGameplay", timeToGameplay);
		}

		TrackEvent(LEVEL_START_EVENT, eventData);
	}

	public static void TrackLevelWin(string levelName, int numberRestarts, int playerDeaths, string cupType)
	{
		Dictionary<string, object> eventData = new Dictionary<string, object>();
		eventData.Add("LevelName", levelName);
		eventData.Add("NumberRestarts", numberRestarts);
		eventData.Add("PlayerDeaths", playerDeaths);
		eventData.Add("CupType", cupType);

		TrackEvent(LEVEL_WIN_EVENT, eventData);
	}

	public static void TrackLevelQuit(
		string lastChunkDeath, 
		string currentChunk, 
		int checkpointNumber, 
		int playerDeaths)
	{
		Dictionary<string, object> eventData = new Dictionary<string, object>();
		eventData.Add("LastChunkDeath", lastChunkDeath);
		eventData.Add("CurrentChunk", currentChunk);
		eventData.Add("CheckpointNumber", checkpointNumber);
		eventData.Add("PlayerDeaths", playerDeaths);

		// Like the other level events, this is sent immediately rather than queued.
		TrackEvent(LEVEL_QUIT_EVENT, eventData);
	}

	#endregion
	
}

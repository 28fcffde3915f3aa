/*
 * Static hub for a Unity game's Android services. It starts Firebase, AppsFlyer and Mobile Ads;
 * runs interstitial and rewarded ads through EasyMobile and its MoPub client; forwards analytics;
 * routes purchases to IAPurchaser; and calls a native Android class for sign-in, leaderboards,
 * achievements, sharing and cloud saves. Both ad flows share static state: init flags, click
 * flags, a reward flag, Firebase load traces and a timeout tween. Each flow opens an
 * AdTransitionDisplay transition, waits two seconds, checks readiness, then shows the ad or fails,
 * and closes the transition on completion, skip, failure or timeout. SetSpecificAdProvider decides
 * whether loads and readiness checks target one provider key or the default EasyMobile calls.
 */
using DG.Tweening;
using EasyMobile;
using Firebase;
using Firebase.Analytics;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameServices : MonoBehaviour
{
    /// <summary>
    /// Every native call builds its class name as this prefix plus ".Main", so changing it
    /// redirects all AndroidJavaClass calls in this class at once.
    /// </summary>
    protected static string packageName = "com.ralnozo.unityplugins";

    /// <summary>
    /// Semicolon-separated product IDs, exposed through Products and passed unchanged as one string
    /// to the native fetchInAppInfo call. The first three entries repeat the remove-ads constants
    /// below, so renaming one means editing both places.
    /// </summary>
    private static string products = "com.ralnozo.leapday.removeads;com.ralnozo.leapday.removeads50off;com.ralnozo.leapday.newremoveads;" +
        "com.ralnozo.leapday.characterbarley;" +
        "com.ralnozo.leapday.characterbleep;" +
        "com.ralnozo.leapday.characterbuzz;" +
        "com.ralnozo.leapday.characterchar;" +
        "com.ralnozo.leapday.characterchuckles;" +
        "com.ralnozo.leapday.charactercroak;" +
        "com.ralnozo.leapday.characterfelon;" +
        "com.ralnozo.leapday.characterflake;" +
        "com.ralnozo.leapday.characterglug;" +
        "com.ralnozo.leapday.charactergrill;" +
        "com.ralnozo.leapday.characterhelm;" +
        "com.ralnozo.leapday.characterjock;" +
        "com.ralnozo.leapday.characterkepi;" +
        "com.ralnozo.leapday.characterlabeef;" +
        "com.ralnozo.leapday.characterlick;" +
        "com.ralnozo.leapday.characterlogga;" +
        "com.ralnozo.leapday.charactermccloud;" +
        "com.ralnozo.leapday.charactermeep;" +
        "com.ralnozo.leapday.characternibbler;" +
        "com.ralnozo.leapday.characterram;" +
        "com.ralnozo.leapday.characterrasbunny;" +
        "com.ralnozo.leapday.characterroot;" +
        "com.ralnozo.leapday.scalp;" +
        "com.ralnozo.leapday.charactershroom;" +
        "com.ralnozo.leapday.characterslab;" +
        "com.ralnozo.leapday.charactersmooch;" +
        "com.ralnozo.leapday.charactersolder26;" +
        "com.ralnozo.leapday.charactertickle;" +
        "com.ralnozo.leapday.charactertrunk;" +
        "com.ralnozo.leapday.charactertuft;" +
        "com.ralnozo.leapday.characterturret;" +
        "com.ralnozo.leapday.charactervenus;" +
        "com.ralnozo.leapday.charactervictor;" +
        "com.ralnozo.leapday.characterwhip;" +
        "com.ralnozo.leapday.characterzweiclops;" +
        "com.ralnozo.leapday.charactergreenninja;" +
        "com.ralnozo.leapday.charactergunbrick;" +
        "com.ralnozo.leapday.characterhopswap;" +
        "com.ralnozo.leapday.characterpanicbot;" +
        "com.ralnozo.leapday.characterredungeon;" +
        "com.ralnozo.leapday.characterrollerpolar;" +
        "com.ralnozo.leapday.characterrustbucket;" +
        "com.ralnozo.leapday.charactersillysausage;" +
        "com.ralnozo.leapday.characterstretchdungeon;" +
        "com.ralnozo.leapday.characterultimatebriefcase;" +
        "com.ralnozo.leapday.characterwick;" +
        "com.ralnozo.leapday.charactersuplex;" +
        "com.ralnozo.leapday.characterpuddle;" +
        "com.ralnozo.leapday.charactermagictouch;" +
        "com.ralnozo.leapday.characterlighthouse;" +
        "com.ralnozo.leapday.charactericebreaker;" +
        "com.ralnozo.leapday.characterfaucet;" +
        "com.ralnozo.leapday.charactercalamari;" +
        "com.ralnozo.leapday.characterapple;" +
        "com.ralnozo.leapday.characterbitdoves";

    private static string androidSubscriptionID = "com.ralnozo.leapday.subscription";
    private static string androidMonthlySubscriptionID = "com.ralnozo.leapday.monthlysubscription";
    private static string androidYearlySubscriptionID = "com.ralnozo.leapday.yearlysubscription";

    /// <summary>
    /// Maps each subscription type to its store product. FREE_TRIAL and WEEKLY share one ID, so
    /// buying either purchases the same product.
    /// </summary>
    private static Dictionary<PremiumSubscription.Type, string> androidSubscriptionIDs = new Dictionary<PremiumSubscription.Type, string>() {
        { PremiumSubscription.Type.FREE_TRIAL, androidSubscriptionID },
        { PremiumSubscription.Type.WEEKLY, androidSubscriptionID },
        { PremiumSubscription.Type.MONTHLY, androidMonthlySubscriptionID },
        { PremiumSubscription.Type.YEARLY, androidYearlySubscriptionID },
    };

    private static string iOSSubscriptionID = "com.ralnozo.leapday.premiumsubscription";

    private const string APPSFLYER_DEV_KEY = "YOUR_APPSFLYER_DEV_KEY";

    /// <summary>
    /// The first two are the one-time remove-ads products. IsOldRemoveAdsID treats them as old, and
    /// IsSubscriptionID also accepts them.
    /// </summary>
    private const string OLD_REMOVE_ADS_PRODUCT_ID = "com.ralnozo.leapday.removeads";
    private const string OLD_DISCOUNT_REMOVE_ADS_PRODUCT_ID = "com.ralnozo.leapday.removeads50off";
    private const string NEW_REMOVE_ADS_PRODUCT_ID = "com.ralnozo.leapday.newremoveads";

    /// <summary>
    /// Each trace is started by the first load request, gets a "retries" increment on each later
    /// request while still open, and is stopped and nulled by the matching loaded event.
    /// </summary>
    public static FirebasePerformanceMonitoring.Trace traceInterstitialAd;
    public static FirebasePerformanceMonitoring.Trace traceRewardedAd;

    public static string Products
    {
        get { return products; }
    }

    // Gets the subscription ID for the given subscription type
    public static string GetSubscriptionID(PremiumSubscription.Type type = PremiumSubscription.Type.WEEKLY)
    {
        // Uses the dictionary indexer, so a type not in androidSubscriptionIDs throws
        // KeyNotFoundException instead of returning null; the default WEEKLY resolves to
        // androidSubscriptionID.
        return androidSubscriptionIDs[type];
    }

    // Checks if the parameter is the remove ads subscription ID
    public static bool IsSubscriptionID(string id)
    {
        // Accepts five IDs: the two old remove-ads products plus the three Android subscription
        // IDs. The new remove-ads ID and iOSSubscriptionID both return false.
        if (IsOldRemoveAdsID(id)) return true;

        return id == androidSubscriptionID || id == androidMonthlySubscriptionID || id == androidYearlySubscriptionID;
    }

    /// <summary>
    /// Raised by HideIntermissionScreen and ShowIntermissionScreen. Subscribers run before
    /// isIntermisisonScreenOpen is updated.
    /// </summary>
    public delegate void OnIntermissionEnd();
    public static event OnIntermissionEnd onIntermissionEndEvent;

    public delegate void OnIntermissionStart();
    public static event OnIntermissionStart onIntermissionStartEvent;

    public enum RemoveAdsIDs
    {
        OLD_ID,
        OLD_ID_DISCOUNT,
        NEW_ID
    }

    /// <summary>
    /// Only the two old values are matched explicitly, so NEW_ID and any other value cast to this
    /// enum map to NEW_REMOVE_ADS_PRODUCT_ID.
    /// </summary>
    public static string GetRemoveAdsProductID(RemoveAdsIDs removeAdsIDs)
    {
        switch (removeAdsIDs)
        {
            case RemoveAdsIDs.OLD_ID: return OLD_REMOVE_ADS_PRODUCT_ID;
            case RemoveAdsIDs.OLD_ID_DISCOUNT: return OLD_DISCOUNT_REMOVE_ADS_PRODUCT_ID;
            default: return NEW_REMOVE_ADS_PRODUCT_ID;
        }
    }

    // Checks if the parameter is the new remove ads ID
    public static bool IsNewRemoveAdsID(string id)
    {
        return id == NEW_REMOVE_ADS_PRODUCT_ID;
    }

    // Checks if the parameter is the old remove ads ID
    public static bool IsOldRemoveAdsID(string id)
    {
        return id == OLD_REMOVE_ADS_PRODUCT_ID || id == OLD_DISCOUNT_REMOVE_ADS_PRODUCT_ID;
    }

    /// <summary>
    /// Only the new product counts here; the old IDs are recognised through IsOldRemoveAdsID and
    /// IsSubscriptionID instead.
    /// </summary>
    public static bool IsRemoveAdsID(string id)
    {
        return IsNewRemoveAdsID(id);
    }

    public static void RemoveOldAdsPremium()
    {
        Debug.Log("[new-ads-testing] Entering RemoveOldAdsPremium!");
        // Resolves the old product ID and hands it to the IAPurchaser singleton, which must
        // already exist when this runs.
        IAPurchaser.instance.BuyLeapDayProduct(GetRemoveAdsProductID(RemoveAdsIDs.OLD_ID));
    }

    public static void RemoveOldAdsPremiumWithDiscount()
    {
        Debug.Log("[new-ads-testing] Entering RemoveOldAdsPremium!");
        IAPurchaser.instance.BuyLeapDayProduct(GetRemoveAdsProductID(RemoveAdsIDs.OLD_ID_DISCOUNT));
    }

    public static string getAppID()
    {
        return "YOUR_ADMOB_APP_ID";
    }

    // When the app starts check Firebase availability
    public static void InitializeStuff()
    {
        Debug.Log("[firebase] Check and fix dependencies.");
        // The dependency check runs asynchronously. The AppsFlyer, Mobile Ads and ad setup lines
        // after it do not wait, so ad loading can start before firebaseReady turns true.
        FirebaseApp.CheckAndFixDependenciesAsync().ContinueWith(task =>
        {
            Debug.Log("[firebase] Check and fix complete. Status = " + task.Result);
            DependencyStatus dependencyStatus = task.Result;
            if (dependencyStatus == DependencyStatus.Available)
            {
                InitializeFirebase();
            }
            else
            {
                Debug.LogError("[firebase] Could not resolve all Firebase dependencies: " + dependencyStatus);
            }
        });

        // Runs right after the Firebase check is started, whatever that check's outcome.
        AppsFlyer.setAppsFlyerKey(APPSFLYER_DEV_KEY);
        GoogleMobileAds.Api.MobileAds.Initialize(getAppID());

        // Subscribes both ad flows' handlers and issues their first load requests.
        InitializeAds();
    }

    private static void InitializeFirebase()
    {
        Debug.Log("[firebase] Enabling data collection.");
        // Collection is enabled before firebaseReady is set, so code that waits on the flag can
        // log events straight away.
        FirebaseAnalytics.SetAnalyticsCollectionEnabled(true);

        firebaseReady = true;

        // Logged only after the dependency check reports Available; when it fails, neither this
        // event nor the flag is set.
        FirebaseAnalytics.LogEvent("initialize");
    }

    private static void ReportRealtimeSinceStartup()
    {

        FirebasePerformanceMonitoring.Trace trace = FirebasePerformanceMonitoring.Start("launch");
        // The delay equals the seconds since startup at the moment of the call, so the "launch"
        // trace stays open that much longer.
        DG.Tweening.DOVirtual.DelayedCall(Time.realtimeSinceStartup, () =>
        {
            trace.Stop();
        });
    }

    public static void TrackEvent(string eventName)
    {
        UnityAnalyticsWrapper.TrackEvent(eventName);
    }

    public static string TROPHY_EVENT_NAME = "todays_trophy";

    public static void TrackEventWithNetwork(string eventName, string network)
    {
    }

    public static void TrackEventTrophy(string trophy)
    {
        string lastPlayedDayStr = Globals.getLastPlayedDayStr(); // Last day played aka today
        // Uses Unity's object-to-bool check on the Level singleton. With no live Level, the theme
        // is reported as UNKNOWN_THEME instead of reading Level.currentTheme.
        string currentTheme = Level.instance ? Level.currentTheme.ToString() : UNKNOWN_THEME;

        UnityAnalyticsWrapper.TrackTrophyEvent(trophy, lastPlayedDayStr, currentTheme);
    }

    public static string CHECKS_EVENT_NAME = "initial_checks";

    public static string UNKNOWN_THEME = "unknown";

    public static void TrackEventInitialChecks(string internetState, string dateState)
    {
    }

    public static void TrackEventWithMessage(string eventName, string message)
    {
        UnityAnalyticsWrapper.TrackEventWithMessage(eventName, message);
    }

    public static void TrackEventPrize(string eventName, string dayNumber, int prize)
    {
    }

    public static void TrackEventPresentUnlocked(string eventName, string dayNumber, int lastCheckpointVisited, int fruitCount, string lastChunkWhereDied,
        string playingAsCharacterName, string presentType, string presentName)
    {
    }

    public static void TrackEvent(string eventName, string dayNumber, int lastCheckpointVisited, int fruitCount, string lastChunkWhereDied, string characterName)
    {
    }

    public static void TrackEventPlayerCompletedChunk(string eventName, string dayNumber, int lastCheckpointVisited, int fruitCount, string chunkCompleted, string characterName)
    {
    }

    public static void SetUserProperty(string userProperty, string value)
    {
    }

    public static void AppsFlyerTrackAdvert(string type)
    {
    }

    public static void AppsFlyerTrackPurchase(string itemPurchased, string currency, decimal amount)
    {
    }

    public static void SetSpecificAdProvider(AD_PROVIDER adProvider)
    {
        // Any provider other than ALL switches the load and readiness calls to the MoPub client
        // with a named key. For example, MOPUB gives customKey true and key "MoPub", while ALL
        // gives false and an empty key. A provider absent from adProviderName throws at the lookup
        // below.
        customKey = !adProvider.Equals(AD_PROVIDER.ALL);
        currentAdProviderKey = adProviderName[adProvider];
        Debug.Log("Current Ad Provider Key: " + currentAdProviderKey);
    }

    public static void ExecuteLoadInterstitial()
    {
        // With a custom key, the request goes only to that provider's key at the default location
        // and the generic EasyMobile load is skipped.
        if (customKey)
        {
            Advertising.MoPubClient.LoadInterstitialAd(AdLocation.Default, currentAdProviderKey);
            return;
        }

        Advertising.LoadInterstitialAd();
    }

    public static bool IsInterstitialReady()
    {
        // Readiness must be asked with the same key used to load. Otherwise a custom-key ad reads
        // as not ready and the flows below take their failure path.
        if (customKey) return Advertising.MoPubClient.IsInterstitialAdReady(AdLocation.Default, currentAdProviderKey);

        return Advertising.IsInterstitialAdReady();
    }

    public static void ExecuteLoadRewarded()
    {
        if (customKey)
        {
            Advertising.MoPubClient.LoadRewardedAd(AdLocation.Default, currentAdProviderKey);
            return;
        }

        Advertising.LoadRewardedAd();
    }

    public static bool IsRewardedReady()
    {
        if (customKey) return Advertising.MoPubClient.IsRewardedAdReady(AdLocation.Default, currentAdProviderKey);

        return Advertising.IsRewardedAdReady();
    }

    public static bool firebaseReady = false;

    private const bool ADS_DEBUG_ENABLE = false;

    private static string currentAdProviderKey = string.Empty;
    private static bool customKey = false;

    /// <summary>
    /// Maps each provider to the key string passed to the MoPub client calls. ALL maps to an empty
    /// string, but SetSpecificAdProvider never uses the key in that case.
    /// </summary>
    public static Dictionary<AD_PROVIDER, string> adProviderName = new Dictionary<AD_PROVIDER, string>()
    {
        { AD_PROVIDER.ALL, string.Empty },
        { AD_PROVIDER.ADMOB, "AdMob" },
        { AD_PROVIDER.FACEBOOK, "Facebook" },
        { AD_PROVIDER.IRONSOURCE, "Ironsource" },
        { AD_PROVIDER.MOPUB, "MoPub" },
        { AD_PROVIDER.UNITY, "Unity" },
    };
    
    // INITIALIZATION METHODS
    public static void InitializeAds()
    {
        InitializeInterstitialAds();
        InitializeRewardedAds();
    }

    /// <summary>
    /// areRewardedAdsInitialized prevents handlers from being subscribed twice. isRewardedCompleted
    /// is set by the reward event and cleared in ExitRewardedAd. lastRewardedClick is cleared on
    /// show and set on click, and it suppresses the closed event.
    /// </summary>
    private static bool areRewardedAdsInitialized = false;
    private static bool isRewardedCompleted = false;
    private static bool lastRewardedClick = false;

    /// <summary>
    /// Interstitial load failures whose message matches one of the listed strings exactly are
    /// reported with this message instead.
    /// </summary>
    private const string DEFAULT_NO_INTERNET_ERROR_MESSAGE = "The Internet connection appears to be offline.";

    /// <summary>
    /// Matched by exact string equality in TranslateNoInternetErrorMessage, so a reworded message
    /// passes through unchanged.
    /// </summary>
    private static List<string> possibleNoInternetErrorMessages = new List<string>() {
        "A conexão à Internet talvez esteja inativa.",
        "La conexión a Internet parece estar desactivada.",
        "La connexion Internet semble interrompue.",
        "Es besteht anscheinend keine Verbindung zum Internet.",
        "Вероятно, соединение с Интернетом прервано."
    };

    private static void InitializeRewardedAds()
    {
        // The flag is set before any work because the LoadRewardedAd call below re-checks it.
        // Setting it afterwards would make LoadRewardedAd call back into this method and recurse
        // without end.
        if (areRewardedAdsInitialized) return;
        areRewardedAdsInitialized = true;

        DebugLogAds("---EasyMobile Rewarded INIT");

        // Handlers are never unsubscribed, so the init flag is the only thing preventing each
        // event from firing its handler twice.
        Advertising.MoPubClient.OnRewardedVideoShownEvent += RewardedVideoShownHandle;
        Advertising.MoPubClient.OnRewardedVideoClosedEvent += RewardedVideoClosedHandle;
        Advertising.MoPubClient.OnRewardedVideoFailedEvent += RewardedVideoFailedToLoadHandle;
        Advertising.MoPubClient.OnRewardedVideoLoadedEvent += RewardedVideoLoadedHandle;
        Advertising.MoPubClient.OnRewardedVideoClickedEvent += RewardedVideoClickedHandle;
        Advertising.MoPubClient.OnRewardedVideoExpiredEvent += RewardedVideoExpiredHandle;
        Advertising.MoPubClient.OnRewardedVideoFailedToPlayEvent += RewardedVideoFailedToPlayHandle;
        Advertising.MoPubClient.OnRewardedVideoReceivedRewardEvent += RewardedVideoReceivedRewardHandle;

        // These two EasyMobile events decide when the rewarded transition closes and whether the
        // video counts as watched. Most MoPub events above only feed analytics.
        Advertising.RewardedAdCompleted += RewardedAdCompletedHandler;
        Advertising.RewardedAdSkipped += RewardedAdSkippedHandler;

        LoadRewardedAd();
    }

    private static void RewardedVideoShownHandle(string adUnitId)
    {
        DebugLogAds("//EasyMobile Rewarded EVENT: VIDEO AD SHOWN");
        TrackEvent("rewarded_shown");
    }

    private static void RewardedVideoClosedHandle(string adUnitId)
    {
        DebugLogAds("EasyMobile Rewarded EVENT: VIDEO AD CLOSED!");

        // Once a click has been seen, closes are not tracked until ShowRewardedAd resets the flag
        // for the next ad.
        if (lastRewardedClick) {
            Debug.Log("Last rewarded was click, SKIPPING rewarded_closed EVENT...");
            return;
        }

        // IMPORTANT: Do NOT exit here, since it can be closed upon clicks and not just normal endings
        TrackEvent("rewarded_closed");
    }

    private static void RewardedVideoFailedToLoadHandle(string adUnitId, string errorMessage)
    {
        DebugLogAds("//EasyMobile Rewarded EVENT: VIDEO AD FAILED TO LOAD");
        DebugLogAds("Error Message: " + errorMessage);
        TrackEventWithMessage("rewarded_failed_to_load", errorMessage);
    }
    
    private static void RewardedVideoLoadedHandle(string adUnitId)
    {
        DebugLogAds("//EasyMobile Rewarded EVENT: VIDEO AD LOADED");
        TrackEvent("rewarded_loaded");

        // Stopping and nulling the trace means the next LoadRewardedAd starts a fresh trace
        // instead of counting a retry.
        if (traceRewardedAd != null)
        {
            traceRewardedAd.Stop();
            traceRewardedAd = null;
        }
    }

    private static void RewardedVideoClickedHandle(string adUnitId)
    {
        DebugLogAds("//EasyMobile Rewarded EVENT: VIDEO AD CLICKED");
        TrackEvent("rewarded_clicked");

        lastRewardedClick = true;
    }

    private static void RewardedVideoExpiredHandle(string adUnitId)
    {
        DebugLogAds("EasyMobile Rewarded EVENT: VIDEO AD RECEIVED EXPIRED!");
        TrackEvent("rewarded_expired");
    }

    private static void RewardedVideoFailedToPlayHandle(string adUnitId, string errorMessage)
    {
        DebugLogAds("//EasyMobile Rewarded EVENT: VIDEO AD FAILED TO PLAY");
        DebugLogAds("Error Message: " + errorMessage);
        // Ends the transition as not watched before tracking, so the screen closes even if
        // tracking fails.
        ExitRewardedAd(false);
        TrackEventWithMessage("rewarded_failed_to_play", errorMessage);
    }

    private static void RewardedVideoReceivedRewardHandle(string adUnitId, string label, float amount)
    {
        DebugLogAds("EasyMobile Rewarded EVENT: VIDEO AD RECEIVED REWARD!");

        // Only records the reward; RewardedAdCompletedHandler reads this flag. If the completed
        // event arrives before this one, the ad exits as not watched and this later flag stays set
        // until the next ExitRewardedAd clears it.
        isRewardedCompleted = true;
        // User doesn't get a reward here

        TrackEventWithMessage("rewarded_received_reward", label);
    }

    private static void RewardedAdCompletedHandler(RewardedAdNetwork network, AdLocation location)
    {
        DebugLogAds("EasyMobile Rewarded EVENT: VIDEO AD COMPLETED!");
        // Passes the reward flag through, so a completed ad without a prior reward event exits as
        // VIDE_NOT_WATCHED.
        ExitRewardedAd(isRewardedCompleted);
        TrackEventWithNetwork("rewarded_completed", network.ToString());
    }

    private static void RewardedAdSkippedHandler(RewardedAdNetwork network, AdLocation location)
    {
        DebugLogAds("//EasyMobile Rewarded EVENT: VIDEO AD SKIPPED!");
        ExitRewardedAd(false);
        TrackEvent("rewarded_skipped");
    }

    // FUNCTIONALITY METHODS
    public static void LoadRewardedAd()
    {
        // Lazy init path. InitializeRewardedAds calls back into this method after setting its
        // flag, so that inner call reaches the readiness check below.
        if (!areRewardedAdsInitialized)
        {
            DebugLogAds("EasyMobile Rewarded Ads NOT INITIALIZED! Initializing...");
            InitializeRewardedAds();
        }

        // An ad that is already loaded is kept: no request is sent, no analytics event is logged
        // and the trace is left alone.
        if (IsRewardedReady())
        {
            DebugLogAds("EasyMobile Rewarded Ads ALREADY AVAILABLE! Aborting...");
            return;
        }

        DebugLogAds("-EasyMobile Rewarded Ad LOAD");

        ExecuteLoadRewarded();
        TrackEvent("rewarded_request_load");

        // TRACK: Rewarded ad load
        if (traceRewardedAd != null)
        {
            // A trace that is still open means the earlier request has not yet reported loaded, so
            // this request is counted as a retry on the same trace.
            traceRewardedAd.IncrementMetric("retries", 1);
        }
        else
        {
            traceRewardedAd = FirebasePerformanceMonitoring.Start("rewarded_ad_load");
        }
    }

    public static void AttemptShowRewardedAd()
    {
        // The rewarded flow passes false here and to endTransition, while the intermission screen
        // passes true.
        AdTransitionDisplay.instance.startTransition(false);
        // The readiness check runs only after the two-second delay, so an ad that finishes loading
        // during the transition is still shown. DOVirtual.DelayedCall ignores Time.timeScale by
        // default.
        DG.Tweening.DOVirtual.DelayedCall(2, () =>
        {
            CheckRewardedAd();
        });
    }

    private static void CheckRewardedAd()
    {
        bool isRewardedReady = IsRewardedReady();
        DebugLogAds("-EasyMobile IsRewardedAdReady: " + isRewardedReady);
        
        // Exactly one outcome per attempt: a ready ad is shown, otherwise the transition is closed
        // at once as not watched.
        if (isRewardedReady) ShowRewardedAd();
        else FailedRewardedAd();
    }

    private static void ShowRewardedAd()
    {
        DebugLogAds("-EasyMobile Rewarded Ad SHOW");
        // Cleared before showing so a click on the previous ad cannot hide this ad's closed event.
        lastRewardedClick = false;
        Advertising.ShowRewardedAd();
    }

    private static void FailedRewardedAd()
    {
        DebugLogAds("EasyMobile Rewarded EVENT: AD NOT LOADED");
        TrackEventWithMessage("rewarded_failed_to_load", "REWARDED NOT LOADED");
        ExitRewardedAd(false);
    }

    private static void ExitRewardedAd(bool completed)
    {
        // The action must be set before endTransition so the transition display sees the correct
        // outcome.
        AdTransitionDisplay.instance.action = completed ?
            AdTransitionDisplay.ACTION.VIDEO_WATCHED : AdTransitionDisplay.ACTION.VIDE_NOT_WATCHED;
        AdTransitionDisplay.instance.endTransition(false);
        DebugLogAds("-EasyMobile Rewarded Ad EXIT");

        // Cleared after every exit so the next ad starts as not rewarded.
        isRewardedCompleted = false;
    }

    private static bool areInterstitialAdsInitialized = false;

    private static void InitializeInterstitialAds()
    {
        // Same guard as the rewarded init: set first so the LoadInterstitialAd call below cannot
        // re-enter, and so handlers are subscribed only once.
        if (areInterstitialAdsInitialized) return;
        areInterstitialAdsInitialized = true;

        DebugLogAds("---EasyMobile Interstitial INIT");

        Advertising.MoPubClient.OnInterstitialShownEvent += InterstitialShownHandler;
        Advertising.MoPubClient.OnInterstitialFailedEvent += InterstitialFailedToLoadHandler;
        Advertising.MoPubClient.OnInterstitialLoadedEvent += InterstitialLoadedHandler;
        Advertising.MoPubClient.OnInterstitialClickedEvent += InterstitialClickedHandler;
        Advertising.MoPubClient.OnInterstitialExpiredEvent += InterstitialExpiredHandler;
        Advertising.MoPubClient.OnInterstitialDismissedEvent += InterstitialDismissedHandler;

        // Only this EasyMobile completion event closes the intermission screen normally; the MoPub
        // events above mostly track analytics.
        Advertising.InterstitialAdCompleted += InterstitialAdCompletedHandler;

        LoadInterstitialAd();
    }

    private static string TranslateNoInternetErrorMessage(string errorMessage)
    {
        // For example, any of the listed strings returns DEFAULT_NO_INTERNET_ERROR_MESSAGE, while
        // an unlisted message or null is returned unchanged.
        if (possibleNoInternetErrorMessages.Contains(errorMessage))
        {
            return DEFAULT_NO_INTERNET_ERROR_MESSAGE;
        }

        return errorMessage;
    }

    // EVENT HANDLER METHODS
    private static void InterstitialShownHandler(string adUnitId)
    {
        DebugLogAds("EasyMobile Interstitial EVENT: AD SHOWN");
        TrackEvent("interstitial_shown");

        GameServices.AppsFlyerTrackAdvert("interstitial");
    }

    private static void InterstitialFailedToLoadHandler(string adUnitId, string errorMessage)
    {
        DebugLogAds("EasyMobile Interstitial EVENT: AD FAIL TO LOAD");
        TrackEventWithMessage("interstitial_failed_to_load", TranslateNoInternetErrorMessage(errorMessage));
    }

    private static void InterstitialLoadedHandler(string adUnitId)
    {
        DebugLogAds("EasyMobile Interstitial EVENT: AD LOADED");
        TrackEvent("interstitial_loaded");

        // Same trace handling as the rewarded flow: stop and clear so the next request opens a new
        // trace.
        if (traceInterstitialAd != null)
        {
            traceInterstitialAd.Stop();
            traceInterstitialAd = null;
        }
    }

    /// <summary>
    /// Cleared in ShowInterstitialAd and set on click. While it is set,
    /// InterstitialDismissedHandler skips tracking.
    /// </summary>
    private static bool lastInterstitialClick = false;

    private static void InterstitialClickedHandler(string adUnitId)
    {
        DebugLogAds("EasyMobile Interstitial EVENT: AD CLICKED");
        TrackEvent("interstitial_clicked");

        lastInterstitialClick = true;
    }

    private static void InterstitialExpiredHandler(string adUnitId)
    {
        DebugLogAds("EasyMobile Interstitial EVENT: AD EXPIRED");
    }

    private static void InterstitialDismissedHandler(string adUnitId)
    {
        DebugLogAds("EasyMobile Interstitial EVENT: AD DISMISSED");

        if (lastInterstitialClick) {
            Debug.Log("Last interstitial was click, SKIPPING interstitial_dismissed EVENT...");
            return;
        }

        // IMPORTANT: Do NOT exit here, since it can be dismissed upon clicks and not just normal endings
        TrackEvent("interstitial_dismissed");
    }

    /// <summary>
    /// True from ShowIntermissionScreen until HideIntermissionScreen, which runs on completion,
    /// failure, timeout or upsell hide.
    /// </summary>
    public static bool isIntermisisonScreenOpen = false;

    private static void InterstitialAdCompletedHandler(InterstitialAdNetwork network, AdLocation location)
    {
        DebugLogAds("EasyMobile Interstitial EVENT: AD CLOSED!");
        // Cancels the pending timeout so TimeoutInterstitialAd cannot run after a normal close,
        // which would request another load and hide the screen a second time.
        interstitialTweenTimeout.Kill();
        ExitInterstitialAd();
        TrackEventWithNetwork("interstitial_completed", network.ToString());
    }

    // FUNCTIONALITY METHODS
    public static void AttemptLoadInterstitialAd()
    {
        if (!areInterstitialAdsInitialized)
        {
            DebugLogAds("EasyMobile Interstitial Ads NOT INITIALIZED! Initializing...");
            InitializeInterstitialAds();
        }

        DebugLogAds("EasyMobile Interstitial Ad Attempt Loading");

        // Unlike LoadInterstitialAd, this public entry sends no request when an ad is already
        // loaded.
        bool canLoadNewInterstitial = !IsInterstitialReady();
        DebugLogAds("EasyMobile Interstitial Ad; IsInterstitialAdReady: " + IsInterstitialReady());
        DebugLogAds("EasyMobile Interstitial Ad; canLoadNewInterstitial: " + canLoadNewInterstitial);

        // Only load if NOT READY to avoid having MULTIPLE POPUPS
        if (canLoadNewInterstitial) LoadInterstitialAd();
    }

    private static void LoadInterstitialAd()
    {
        DebugLogAds("-EasyMobile Interstitial Ad LOAD");

        // Issues a request unconditionally. Callers that must avoid duplicate loads go through
        // AttemptLoadInterstitialAd.
        ExecuteLoadInterstitial();
        TrackEvent("interstitial_request_load");

        // TRACK: Interstitial ad load
        if (traceInterstitialAd != null)
        {
            // An open trace means no loaded event arrived since the last request, so this is
            // counted as a retry.
            traceInterstitialAd.IncrementMetric("retries", 1);
        }
        else
        {
            traceInterstitialAd = FirebasePerformanceMonitoring.Start("interstitial_ad_load");
        }
    }

    public static void AttemptShowInterstitialAd()
    {
        // The readiness value is only logged. The intermission screen opens either way, and the
        // real decision is made in CheckInterstitialAd after the delay.
        bool interstitialAdReady = IsInterstitialReady();

        DebugLogAds("EasyMobile, ATTEMPT SHOW Interstitial Ad");

        DebugLogAds("EasyMobile; isInterstitialReady: " + interstitialAdReady);

        ShowIntermissionScreen();
        DG.Tweening.DOVirtual.DelayedCall(2, DetermineNextAd); // 2 seconds delay showing the ad
    }

    private static void DetermineNextAd()
    {
        // The upsell takes priority over the ad. The intermission screen stays open until
        // OnVIPUpsellHide calls HideIntermissionScreen.
        if (VIPUpsellAds.ShouldShowUpsell())
        {
            OpenVIPUpsellAd();
        }
        else
        {
            CheckInterstitialAd();
        }
    }

    private static void CheckInterstitialAd()
    {
        bool isInterstitialReady = IsInterstitialReady();
        DebugLogAds("-EasyMobile isInterstitialReady: " + isInterstitialReady);

        if (isInterstitialReady) ShowInterstitialAd();
        else FailedInterstitialAd();
    }

    private static void FailedInterstitialAd()
    {
        DebugLogAds("EasyMobile Interstitial EVENT: AD NOT LOADED");
        // Reuses the same event name as the MoPub load-failure handler, so both kinds of failure
        // are counted together.
        TrackEventWithMessage("interstitial_failed_to_load", "INTERSTITIAL NOT LOADED");
        ExitInterstitialAd();
    }

    /// <summary>
    /// Seconds counted from the show call; if InterstitialAdCompletedHandler has not run by then,
    /// TimeoutInterstitialAd closes the screen.
    /// </summary>
    private const float INTERSTITIAL_AD_SHOW_TIMEOUT = 10;
    private static Tween interstitialTweenTimeout;

    private static void ShowInterstitialAd()
    {
        DebugLogAds("--EasyMobile Interstitial Ad ACTUAL SHOW");
        lastInterstitialClick = false; // Make sure to reset before showing

        // Killing the previous timer before creating a new one keeps at most one timeout pending
        // across repeated shows.
        interstitialTweenTimeout.Kill();
        interstitialTweenTimeout = DOVirtual.DelayedCall(INTERSTITIAL_AD_SHOW_TIMEOUT, TimeoutInterstitialAd);

        Advertising.ShowInterstitialAd();
    }

    private const float INTERMISSION_SCREEN_IN_TIME = 2;

    private static void ExitInterstitialAd()
    {
        DebugLogAds("EasyMobile, EXIT Interstitial Ad");
        HideIntermissionScreen();
    }

    private static void TimeoutInterstitialAd()
    {
        DebugLogAds("EasyMobile, TIMEOUT Interstitial Ad");

        // Calls ExecuteLoadInterstitial directly, so this reload logs no request event and does
        // not touch the load trace. If the completed event arrives later, ExitInterstitialAd runs
        // again.
        ExecuteLoadInterstitial();

        ExitInterstitialAd();
        TrackEvent("interstitial_timeout");
    }

    private static void OpenVIPUpsellAd()
    {
        // Relies on the AdsManager singleton; the intermission screen opened earlier stays up
        // while the popup shows.
        AdsManager.instance.vipUpsellManager.ShowPopup();
    }

    public static void OpenVIPUpsellInfo()
    {
        AdsManager.instance.vipUpsellManager.ShowInfo();
    }

    public static void OnVIPUpsellClose()
    {
        // Forwards true to the upsell manager's ClosingPopup; the screen is hidden separately
        // through OnVIPUpsellHide.
        AdsManager.instance.vipUpsellManager.ClosingPopup(true);
    }

    public static void OnVIPUpsellHide()
    {
        HideIntermissionScreen();
    }

    private static void ShowIntermissionScreen()
    {
        // The event fires before the flag is set, so subscribers reading isIntermisisonScreenOpen
        // still see the old value.
        if (onIntermissionStartEvent != null)
        {
            onIntermissionStartEvent();
        }
        isIntermisisonScreenOpen = true;
        DebugLogAds(">>> SHOW INTERMISSIONS SCREEN");
        AdTransitionDisplay.instance.startTransition(true);
    }

    private static void HideIntermissionScreen()
    {
        if (onIntermissionEndEvent != null)
        {
            onIntermissionEndEvent();
        }
        isIntermisisonScreenOpen = false;
        DebugLogAds("<<< HIDE INTERMISSIONS SCREEN");
        // Passes true to match the startTransition(true) in ShowIntermissionScreen.
        AdTransitionDisplay.instance.endTransition(true);
    }

    private static void DebugLogAds(string str)
    {
        // ADS_DEBUG_ENABLE is a false constant, so every DebugLogAds call returns without logging,
        // while the plain Debug.Log calls elsewhere still print.
        if (!ADS_DEBUG_ENABLE) return;
        Debug.Log(str);
    }

    /// <summary>
    /// Coroutine that must be run with StartCoroutine. It requests a fixed web page, sets the
    /// connection state from the outcome and, on success, tries to take the server clock from the
    /// response's date header.
    /// </summary>
    public static IEnumerator CheckInternetConnection(Action callback)
    {
        WWW www = new WWW("https://www.google.com");
        yield return www;
        if (www.error == null)
        {
            InternetConnection.ChangeState(InternetConnection.STATE.CONNECTED);

            try
            {
                // If the date header is absent or does not match the pattern, the exception is
                // caught and logged. The connection stays CONNECTED and no server date is set.
                string serverResponseHeaderDate = www.responseHeaders["date"];
                // The pattern is the fixed English HTTP date form, parsed with invariant culture.
                // AssumeUniversal without AdjustToUniversal returns the value converted to local
                // time.
                DateTime networkDateTime = DateTime.ParseExact(serverResponseHeaderDate, "ddd, dd MMM yyyy HH:mm:ss 'GMT'",
                System.Globalization.CultureInfo.InvariantCulture.DateTimeFormat,
                System.Globalization.DateTimeStyles.AssumeUniversal);

                DateCheck.SetServerDate(networkDateTime);
            }
            catch (Exception ex) {
                Debug.Log("ERROR when trying to get the date: " + ex.Message);
            }
        }
        else
        {
            InternetConnection.ChangeState(InternetConnection.STATE.NO_INTERNET);
            Debug.Log("ERROR when trying to check for internet connection: " + www.error);
        }

        // Runs on every path, after the connection state has been updated, so callers can read
        // InternetConnection in the callback.
        callback();
    }

    /// <summary>
    /// Walks every calendar day from the start year through the current year, months 1 to the
    /// current month. Each day whose PlayerPrefs entry is 0 and whose completion entry is 0 or
    /// absent is reset to -1; the last played day is never touched.
    /// </summary>
    public static void LockUnplayedCalendarDays()
    {
        int startYear = 2016; // Start year

        int currentYear = Globals.getCurrentTime().Year;
        int currentMonth = Globals.getCurrentTime().Month;

        for (int y = startYear; y < currentYear + 1; y++)
        {
            for (int m = 1; m < currentMonth + 1; m++)
            {
                int year = y;
                int month = m;

                int daysInMonth = DateTime.DaysInMonth(year, month);
                DateTime firstDayOfMonth = new DateTime(year, month, 1);
                DayOfWeek firstDayOfMonthDay = firstDayOfMonth.DayOfWeek;
                // DayOfWeek counts Sunday as 0, so subtracting one and wrapping gives a
                // Monday-first column. A month starting on Sunday gives -1, then 6; one starting
                // on Wednesday (3) gives 2.
                int indexFirstDayOfMonth = ((int)firstDayOfMonthDay) - 1; // Start from zero
                if (indexFirstDayOfMonth < 0)
                {
                    indexFirstDayOfMonth += 7;
                }

                // A 6×7 grid of 42 cells covers any month, since the largest offset of 6 plus 31
                // days needs 37 cells. Cells before the offset or past the month's length are
                // skipped.
                for (int w = 0; w < 6; w++)
                {
                    for (int day = 0; day < 7; day++)
                    {
                        int dayIndex = day + w * 7;

                        if (dayIndex < indexFirstDayOfMonth) continue; // Day is yet to begin month

                        // For example, with offset 2, cell 8 (second row, second column) becomes
                        // day 7 of the month.
                        int dayOfMonth = dayIndex - indexFirstDayOfMonth + 1; // Start day one

                        if (dayOfMonth > daysInMonth) continue; // Day is past the month

                        DateTime dayInMonth = firstDayOfMonth.AddDays(dayOfMonth - 1);
                        // The PlayerPrefs key is the two-digit year, month and day. An absent key
                        // reads as -1, which this method leaves unchanged.
                        string yymmdd = dayInMonth.ToString("yyMMdd");
                        int unlocked = PlayerPrefs.GetInt(yymmdd, -1);

                        // Do a check to see if day has already been played
                        if (Globals.lastPlayedDay.Equals(dayInMonth))
                        {
                            // Day is already playable; was likely set from server
                            continue;
                        }

                        // Checking if day is locked
                        // Leads us to a character select page
                        // Day should be set to something 
                        // Either 0 (if it's locked) or (1)
                        // If it's not locked player is likely to have an
                        // Existing character select for that day
                        if (unlocked.Equals(0))
                        {
                            string completePref = yymmdd + "c";
                            // The completion flag is stored under the day key with a "c" suffix.
                            // An absent flag reads as 0, so a day with no completion record is
                            // locked.
                            if (PlayerPrefs.GetInt(completePref, 0).Equals(0))
                            {
                                // Complete day was never touched
                                // Lock it
                                PlayerPrefs.SetInt(yymmdd, -1);
                            }
                        }
                    }
                }
            }
        }
    }

    public static void OnChestPress()
    {
        Debug.Log("[new-ads-testing] BUY PREMIUM / SUBSCRIPTION thru CHEST");
        GameServices.OpenVIPUpsellInfo();
    }

    public static void OnNoAdsBannerPress()
    {
        Debug.Log("[new-ads-testing] BUY PREMIUM thru NoAds Top BANNER");
        // This banner and the character selector both buy the WEEKLY subscription, which resolves
        // to androidSubscriptionID.
        RemoveAdsWithSubscription(PremiumSubscription.Type.WEEKLY);
    }

    public static void OnDiscountUpsellPress()
    {
        Debug.Log("[new-ads-testing] BUY OLD DISCOUNT PREMIUM thru Discount UPSELL");
    }

    public static void OnNewNoAdsButtonPress()
    {
        Debug.Log("[new-ads-testing] BUY PREMIUM thru NEW NoAds Calendar Button");
        // Buys the new one-time remove-ads product through IAPurchaser, not a subscription.
        RemoveAdsInApp(RemoveAdsIDs.NEW_ID);
    }

    public static void OnSpecialCharacterSelectorPress()
    {
        Debug.Log("[new-ads-testing] BUY SUBSCRIPTION thru CHARACTER SELECTOR");
        RemoveAdsWithSubscription(PremiumSubscription.Type.WEEKLY);
    }

    public static void UseAppleAds()
    {
        // Nothing on Android to do
    }

    public static bool IsAdDisplayed()
    {
		return false;
    }

    public static void ShowExitConfirm()
    {
        // Each native wrapper below creates a fresh AndroidJavaClass for packageName plus ".Main"
        // and calls one static method on it.
        AndroidJavaClass jc = new AndroidJavaClass(packageName + ".Main");
        jc.CallStatic("showExitConfirm");
    }

    public static void SocialShare(string service, string message)
    {
        AndroidJavaClass jc = new AndroidJavaClass(packageName + ".Main");
        // The service argument is not passed on; both share methods send only the message to
        // openSharePanel.
        jc.CallStatic("openSharePanel", message);
    }

    public static void SocialShareWithScreenshot(string service, string message)
    {
        AndroidJavaClass jc = new AndroidJavaClass(packageName + ".Main");
        jc.CallStatic("openSharePanel", message);
    }

    public static void GooglePlayServicesUserSignIn() {
        AndroidJavaClass jc = new AndroidJavaClass(packageName + ".Main");
        jc.CallStatic("leaderboardSignIn");
        // Achievement prefs are refreshed right after the native sign-in request; the same pattern
        // appears in ForceSignIn.
        Achievements.RefreshPrefs();
    }

    public static void SubmitScore(string leaderboardId, long score)
    {
        AndroidJavaClass jc = new AndroidJavaClass(packageName + ".Main");
        jc.CallStatic("submitScore", leaderboardId, score);
    }

    public static void ShowLeaderboard(string leaderboardId)
    {
        AndroidJavaClass jc = new AndroidJavaClass(packageName + ".Main");
        jc.CallStatic("showLeaderboard", leaderboardId);
    }

    public static void ShowLeaderboardAllTimePublic(string leaderboardId)
    {
        AndroidJavaClass jc = new AndroidJavaClass(packageName + ".Main");
        jc.CallStatic("showLeaderboardAllTimePublic", leaderboardId);
    }

    public static void ReportAchievement(string achievementId)
    {
        AndroidJavaClass jc = new AndroidJavaClass(packageName + ".Main");
        jc.CallStatic("reportAchievement", achievementId);
    }

    public static void ShowAchievements()
    {
        AndroidJavaClass jc = new AndroidJavaClass(packageName + ".Main");
        jc.CallStatic("showAchievements");
    }

    public static bool IsPlayerSignedIn()
    {
        AndroidJavaClass jc = new AndroidJavaClass(packageName + ".Main");
        // Returns the native boolean directly; no result is cached on the C# side.
        return jc.CallStatic<bool>("isPlayerSignedIn");
    }

    public static void ForceSignIn()
    {
        AndroidJavaClass jc = new AndroidJavaClass(packageName + ".Main");
        jc.CallStatic("leaderboardUserSignIn");
        Achievements.RefreshPrefs();
    }

    public static void ForceSignOut()
    {
        AndroidJavaClass jc = new AndroidJavaClass(packageName + ".Main");
        jc.CallStatic("googlePlayServicesSignOut");
    }

    public static void RemoveAdsInApp(RemoveAdsIDs removeAdsIDs = RemoveAdsIDs.NEW_ID)
    {
        Debug.Log("[new-ads-testing] Entering RemoveAds method for Android");
        Debug.Log("[new-ads-testing] Not an android on an android method? Something went wrong...");

        // The default NEW_ID buys the new remove-ads product; the log lines above print on every
        // call.
        IAPurchaser.instance.BuyLeapDayProduct(GetRemoveAdsProductID(removeAdsIDs));
    }

    public static void RemoveAdsWithSubscription(PremiumSubscription.Type subscriptionType)
    {
        Debug.Log("[new-ads-testing] Entering RemoveAds SUBSCRIPTION method for Android");

        Debug.Log("[new-ads-testing] Entering RemoveAds SUBSCRIPTION Android conditional");

        AndroidBackButton.instance.pauseOnFocus = false; // This is a fix on Huawei phones (to not trigger back button)

        // When no subscription is available, the method returns without a purchase, but the
        // back-button flag above has already been cleared.
        if (PremiumSubscription.IsAvailable())
        {
            Debug.Log("[new-ads-testing] Premium Subscription available, subscription type: " + subscriptionType);

            // Default-free here: the caller's type goes through GetSubscriptionID, so an unmapped
            // type throws before any purchase starts.
            IAPurchaser.instance.BuyLeapDayProduct(GetSubscriptionID(subscriptionType));
        }
    }

    public static void FetchInAppProducts()
    {
        AndroidJavaClass jc = new AndroidJavaClass(packageName + ".Main");
        // The whole semicolon-joined list is sent in one call; splitting it is left to the native
        // side.
        jc.CallStatic("fetchInAppInfo", products);
    }

    public static void RestoreInApp()
    {
        IAPurchaser.instance.RestorePurchases();
    }

    public static void PurchaseInApp(string inAppId)
    {
        // Non-consumable purchases go through IAPurchaser, while consumables use the native class
        // below.
        IAPurchaser.instance.BuyLeapDayProduct(inAppId);
    }

    public static void PurchaseConsumableInApp(string inAppId)
    {
        AndroidJavaClass jc = new AndroidJavaClass(packageName + ".Main");
        jc.CallStatic("purchaseConsumableInApp", inAppId);
    }

    public static bool IsAppInstalled(string appPackageName)
    {
        AndroidJavaClass jc = new AndroidJavaClass(packageName + ".Main");
        return jc.CallStatic<bool>("getIsPackagedInstalled", appPackageName);
    }

    public static bool recordingIsSupported()
    {
        return false;
    }

    public static void showPreviewRecording()
    {
    }

    public static void startNextRecording()
    {
    }

    public static void stopCurrentRecording()
    {
    }

    public static void SaveGameData(string data)
    {
        AndroidJavaClass jc = new AndroidJavaClass(packageName + ".Main");
        // Writes through the native saveGameData call without consulting PlayerPrefsUtil's slot,
        // unlike saveData.
        jc.CallStatic("saveGameData", data);
    }

    public static void saveData(string s)
    {
        AndroidJavaClass jc = new AndroidJavaClass(packageName + ".Main");
        // The slot number picks the native save method. Any value other than 1 or 2, such as
        // before a slot is chosen, skips the cloud save and only logs.
        if (PlayerPrefsUtil.instance.usingSlot == 2)
        {
            jc.CallStatic("saveData2", s);
        }
        else if (PlayerPrefsUtil.instance.usingSlot == 1)
        {
            jc.CallStatic("saveData1", s);
        }
        else
        {
            Debug.Log("aborting cloud save - still waiting for slot decision");
        }
    }

    public static void loadData()
    {
        AndroidJavaClass jc = new AndroidJavaClass(packageName + ".Main");
        // Only asks the native side to load; this method returns nothing.
        jc.CallStatic("loadData");
    }

    public static void requestInAppReview()
    {
		Debug.Log ("Request review");
    }
}

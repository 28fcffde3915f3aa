/*
 * Runs interstitial ads for the game as one persistent instance. At startup it counts launches in
 * PlayerPrefs, downloads an XML ad config and applies the settings that match the platform and
 * session. It also reports the ad-removal state as a user property. EndOfGame preloads ads and
 * advances a counter whose cycle length comes from REMOTE_AD_RATE, which LoadRemoteValue reads
 * from Unity Remote Settings. When the cycle is due, ShowAd runs after the configured delay,
 * unless a discount popup is shown in its place. The static removal methods reset the ad and
 * premium flags in PlayerPrefs.
 */
using System.Collections;
using System.Xml;
using System.Globalization;
using System;
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.Analytics;

public class AdsManager : MonoBehaviour
{
    public enum AdsMode
    {
        TimeBased,
        GameBased
    }
    /// <summary>
    /// Set from the config's mode element: the text "time" selects TimeBased, and any other text
    /// selects GameBased.
    /// </summary>
    protected AdsMode mode = AdsMode.GameBased;

    public enum AdsDisplayMode
    {
        OnRestart,
        OnEndScreen
    }
    protected AdsDisplayMode displayMode = AdsDisplayMode.OnEndScreen;

    public VIPUpsellManager vipUpsellManager;
    protected bool isEnabled = true;
    /// <summary>
    /// Both values come from session-keyed config entries. The entry with the highest session
    /// number not above currentSession wins.
    /// </summary>
    protected int frequency = 4;
    protected int startThreshold = 2;
    private static int DEFAULT_AD_RATE = 4;
    /// <summary>
    /// Cycle length used by CanShowInterstitialAd. It starts at the default of 4 and is replaced by
    /// LoadRemoteValue.
    /// </summary>
    private static int REMOTE_AD_RATE = DEFAULT_AD_RATE;

    /// <summary>
    /// Holds the launch count as it was before the increment, so the first launch is session 0.
    /// </summary>
    protected int currentSession;
    protected int endOfGameCount;

    protected double startTime;
    protected double lastAdDisplayedTime;
    protected float delayBeforeDisplayingAd;

    protected bool adsDelayedFlag;

    private const string ANDROID_AD_RATE_STR = "AD_RATE_ANDROID";
    private const string IOS_AD_RATE_STR = "AD_RATE_IOS";
    /// <summary>
    /// Uses the iOS key on iPhone players and the Android key on every other platform, including
    /// the editor.
    /// </summary>
    private static string GetRemoveAdRateString()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            return IOS_AD_RATE_STR;
        }
        return ANDROID_AD_RATE_STR;
    }

    protected string adsConfigURL = "http://config.example/dev/leapday/admob_config.xml";
    protected string platformFilter = "android";

    private static string premiumProperty = "IsPremiumUser";
    /// <summary>
    /// Position in the current ad cycle. It starts at 1 and returns to 1 each time an ad is
    /// scheduled.
    /// </summary>
    private int interstitialAdCount = 1;

    public static AdsManager instance;

    public bool debugAdsRemoved = false;

    //Manage awake
    void Awake()
    {
        debugAdsRemoved = false;
        // The first AdsManager initialises itself and survives scene loads. Any later copy
        // destroys its own game object, so only one set of counters and config exists.
        if (!instance)
        {
            Init();
            instance = this;

            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    //Initialisation pour l'URL
    private void Init()
    {
        // Stores the incremented count for the next launch, while this run keeps the old value.
        currentSession = PlayerPrefs.GetInt("sessionNumber", 0);
        PlayerPrefs.SetInt("sessionNumber", currentSession + 1);
        PlayerPrefs.Save();


        if (Application.platform == RuntimePlatform.Android)
        {
            platformFilter = "android";
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            platformFilter = "ios";
        }

        //Convert the current time in second
        DateTime zeroDate = new DateTime(1970, 1, 1, 8, 0, 0, 0, DateTimeKind.Utc);
        // Seconds elapsed since a fixed UTC reference. They are appended as a query value so each
        // launch requests a different URL.
        int timestamp = (int)((DateTime.UtcNow - zeroDate).TotalSeconds);

        StartCoroutine(WaitForXMLFileRequest(new WWW(adsConfigURL + "?t=" + timestamp)));

        startTime = (DateTime.UtcNow - zeroDate).TotalSeconds;
        endOfGameCount = 0;

        // Sends the removal state as a lowercase "true" or "false" user property.
        string str = AreAdsRemoved().ToString().ToLower();
        GameServices.SetUserProperty(premiumProperty, str);
    }

    private IEnumerator WaitForXMLFileRequest(WWW www)
    {
        // Suspends until the download completes. The config is applied only when there was no
        // error and the text passes validation; otherwise the defaults stay.
        yield return www;

        if (www.error == null && TextValidator.isValid(www.text))
        {
            SetAdsParameters(www.text);
        }
    }

    //Configure all the parameters
    private void SetAdsParameters(string data)
    {
        //Creat dictionary to know the frequency depending on the current session
        SortedDictionary<int, int> frequencyOptions = new SortedDictionary<int, int>();
        SortedDictionary<int, int> startThresholdOptions = new SortedDictionary<int, int>();


        try
        {
            XmlDocument xmlDoc = new XmlDocument();
            // A null resolver stops the parser from fetching external DTDs or entities named in
            // the downloaded text.
            xmlDoc.XmlResolver = null;
            xmlDoc.LoadXml(data);

            XmlNodeList configNodeList = xmlDoc.GetElementsByTagName("ads");

            // Only the first ads element is read. If there is none, adsNode stays null, the loop
            // below throws, and the catch leaves every setting untouched.
            XmlNode adsNode = null;
            if (configNodeList.Count > 0)
            {
                adsNode = configNodeList.Item(0);
            }

            bool useAppleAds = false;

            //Parse data
            foreach (XmlNode node in adsNode.ChildNodes)
            {
                if (node.Name == "config")
                {
                    //Check if the platform is included in the config
                    if (node.Attributes.GetNamedItem("platform") != null)
                    {
                        if (node.Attributes.GetNamedItem("platform").Value != platformFilter)
                        {
                            continue;
                        }
                    }

                    foreach (XmlNode child in node.ChildNodes)
                    {
                        if (child.Name == "mode")
                        {
                            mode = child.InnerText == "time" ? AdsMode.TimeBased : AdsMode.GameBased;
                        }
                        else if (child.Name == "display")
                        {
                            displayMode = child.InnerText == "onRestart" ? AdsDisplayMode.OnRestart : AdsDisplayMode.OnEndScreen;

                            if (child.Attributes.GetNamedItem("delay") != null)
                            {
                                // Invariant culture makes "0.5" parse the same way on devices
                                // whose locale uses a comma as the decimal separator.
                                delayBeforeDisplayingAd = float.Parse(child.Attributes.GetNamedItem("delay").Value, CultureInfo.InvariantCulture);
                            }
                        }

                        else if (child.Name == "enabled")
                        {
                            isEnabled = child.InnerText == "true";
                        }
                        else if (child.Name == "useAppleAds")
                        {
                            useAppleAds = child.InnerText == "true";
                        }
                        else if (child.Name == "start")
                        {
                            // An entry without a session attribute counts as session 0. A repeated
                            // session number makes Add throw, which ends parsing in the catch
                            // while keeping the values assigned so far.
                            int session = 0;
                            if (child.Attributes.GetNamedItem("session") != null)
                            {
                                session = int.Parse(child.Attributes.GetNamedItem("session").Value);
                            }
                            startThresholdOptions.Add(session, int.Parse(child.InnerText));
                        }
                        else if (child.Name == "frequency")
                        {
                            int session = 0;
                            if (child.Attributes.GetNamedItem("session") != null)
                            {
                                session = int.Parse(child.Attributes.GetNamedItem("session").Value);
                            }
                            frequencyOptions.Add(session, int.Parse(child.InnerText));
                        }
                    }
                }
            }


            // SortedDictionary enumerates keys in ascending order, so the last key not above
            // currentSession wins. Example: entries {0:6, 3:4, 10:2} with currentSession 5 give 6,
            // then 4, then skip 10, so frequency is 4.
            foreach (KeyValuePair<int, int> entry in frequencyOptions)
            {
                if (entry.Key <= currentSession)
                {
                    frequency = entry.Value;
                }
            }

            foreach (KeyValuePair<int, int> entry in startThresholdOptions)
            {
                if (entry.Key <= currentSession)
                {
                    startThreshold = entry.Value;
                }
            }

            if (useAppleAds)
            {
                GameServices.UseAppleAds();
            }
        }
        catch (Exception)
        {
            Debug.Log("Exception parsing admob_config.xml");
        }
    }

    /// <summary>
    /// Preloads both ad types before deciding whether this game end shows an interstitial.
    /// </summary>
    public void EndOfGame()
    {    
        GameServices.AttemptLoadInterstitialAd();
        GameServices.LoadRewardedAd();         
        CheckInterstitialFrequency();
    }

    private void CheckInterstitialFrequency()
    {
        // With ads removed or disabled, this returns before touching the counter, so the position
        // in the cycle is kept.
        if (AreAdsRemoved()) return;
        if (!isEnabled) return;

        // With rate 4 the counter goes 1→2→3→4 over game ends. At 4 the modulo is zero, an ad is
        // scheduled and the counter returns to 1, so every fourth game end shows one.
        if (CanShowInterstitialAd())
        {
            interstitialAdCount = 1;
            // The third argument makes the delay run on unscaled time, so a paused or slowed game
            // does not postpone the ad.
            DOVirtual.DelayedCall(delayBeforeDisplayingAd, ShowAd, true);
        }
        else
        {
            interstitialAdCount++;
        }
    }

    private bool CanShowInterstitialAd()
    {
        return interstitialAdCount % REMOTE_AD_RATE == 0;
    }

    //Manage the ads during the end of game screen
    private void ShowAd()
    {
        // A shown discount popup takes the ad's place. The counter was already reset, so the next
        // attempt waits a full cycle.
        if (CheckDiscountPopup())
        {
            return;
        }

        NoAdsUpSell.instance.interstitialAdShown();

        InAppPurchaseListener.getECPMValueForCurrency(Globals.currencySymbol, true, true);

        AndroidBackButton.instance.pauseOnFocus = false;
        VIPUpsellAds.AddAdCount();

        GameServices.AttemptShowInterstitialAd();
    }

    private bool CheckDiscountPopup()
    {
        // The popup never appears while a premium subscription is available; otherwise it appears
        // whenever the upsell reports a discount.
        if (PremiumSubscription.IsAvailable())
        {
            return false;
        }
        else if (NoAdsUpSell.instance.discountAvail)
        {
            NoAdsUpSell.instance.displayPopUp();
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Every ad check in this class goes through this delegation to IAPurchaser.
    /// </summary>
    public bool AreAdsRemoved()
    {
        return IAPurchaser.AreAdsRemoved();
    }

    /// <summary>
    /// The preference is written but not saved here, so it reaches disk at the next PlayerPrefs
    /// save.
    /// </summary>
    public void RemoveAds()
    {
        print("ADSMANAGER - RemoveAds");
        GameServices.SetUserProperty(premiumProperty, "true");
        PlayerPrefs.SetString("AdsRemoved", "true");
    }

    /// <summary>
    /// Clears the subscription flag, then restores ads and saves the preferences.
    /// </summary>
    public static void RemovePremiumSubscription()
    {
        print("ADSMANAGER - RemovePremiumSubscription");
        PremiumSubscription.SetPrefsUserSubscription(false);
        RemovePremium();
    }

    public static void RemovePremium()
    {
        print("ADSMANAGER - RemovePremium");
        RestoreAds();
        PlayerPrefs.Save();
    }

    private static void RestoreAds()
    {
        print("ADSMANAGER - RestoreAds");
        GameServices.SetUserProperty(premiumProperty, "false");
        PlayerPrefs.SetString("AdsRemoved", "false");
        // Deleting this key means a later read of the checkpoint mode returns PlayerPrefs' default
        // of 0.
        PlayerPrefs.DeleteKey(PremiumCheckpoint.CHECKPOINT_MODE_KEY);
    }

    /*
    * Loads ad rate remote value.
    */
    public static void LoadRemoteValue()
    {
        // Later CanShowInterstitialAd checks use this value. An absent key yields DEFAULT_AD_RATE.
        REMOTE_AD_RATE = RemoteSettings.GetInt(GetRemoveAdRateString(), DEFAULT_AD_RATE);
        Debug.Log("--AdsManager REMOTE_AD_RATE: " + REMOTE_AD_RATE);
    }
}

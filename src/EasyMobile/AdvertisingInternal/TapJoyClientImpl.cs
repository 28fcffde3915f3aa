/*
 * Adapts the TapjoyUnity SDK to the IAdClient interface through one shared instance, offering
 * interstitial and rewarded ads while banner calls only log a message. Init stores the settings,
 * creates the default placements once Tapjoy reports a connection, and subscribes to SDK and
 * placement events. Load calls request content for a placement, and Show calls display it only
 * once that content is ready. Custom placements are created on first load of their settings key
 * and cached in dictionaries. When a placement's video completes, its name is matched against the
 * settings and the caches to raise the matching completion event, and a failed connection can
 * start a periodic reconnect coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EasyMobile.Internal;
using UnityEngine;
using TapjoyUnity;

namespace EasyMobile.AdvertisingInternal
{
    public class TapJoyClientImpl : IAdClient
    {
        private const string NO_SDK_MESSAGE = "SDK missing. Please import the TapJoy plugin.";
        private const string BANNER_UNSUPPORTED_MESSAGE = "TapJoy does not support banner ad format";

        /// <summary>
        /// Set by the first CreateClient call and never cleared here, so every later call returns
        /// this same object.
        /// </summary>
        static TapJoyClientImpl instance = null;

        /// <summary>
        /// Makes Init run only once; IsReady also requires it before any placement is requested or
        /// shown.
        /// </summary>
        bool isInitialized;

        AdSettings adSettings;
        /// <summary>
        /// Both default placements stay null until CreateDefaultAdPlacements runs, which waits for
        /// a Tapjoy connection; until then the default ready checks return false and Load and Show
        /// only log.
        /// </summary>
        TJPlacement defaultInterstitialPlacement;
        TJPlacement defaultRewaredVideoPlacement;
        // For multiple placements
        Dictionary<string,TJPlacement> customInterstitialPlacements;
        /// <summary>
        /// Keys are the settings keys, not Tapjoy placement names; a key gets an entry only on its
        /// first load, and InvokePlacementCompleteEvent searches these maps by placement name to
        /// find the key again.
        /// </summary>
        Dictionary<string,TJPlacement> customRewardedPlacements;

        /// <summary>
        /// The running reconnect enumerator and its flag, so HandleOnConnectSuccess can stop the
        /// same coroutine that HandleOnConnectFailure started.
        /// </summary>
        IEnumerator autoReconnectCoroutine;
        bool isAutoReconnectCoroutineRunning = false;

        /// <summary>
        /// Private so instances come only from CreateClient.
        /// </summary>
        private TapJoyClientImpl()
        {
        }

        /// <summary>
        /// The settings are used only on the first call; later calls return the existing client and
        /// ignore their argument.
        /// </summary>
        public static TapJoyClientImpl CreateClient(AdSettings settings)
        {
            if (instance == null)
            {
                instance = new TapJoyClientImpl();
                instance.Init(settings);
            }

            return instance;
        }

        #region IAdClient members

        public AdNetwork Network
        {
            get
            {
                return AdNetwork.TapJoy;
            }
        }

        public bool SupportBannerAds
        {
            get
            {
                return false;
            }
        }

        public bool SupportInterstitialAds
        {
            get
            {
                return true;
            }
        }

        public bool SupportRewardedAds
        {
            get
            {
                return true;
            }
        }

        public event Action<InterstitialAdNetwork, AdLocation> InterstitialAdCompleted;
        public event Action<RewardedAdNetwork, AdLocation> RewardedAdSkipped;
        public event Action<RewardedAdNetwork, AdLocation> RewardedAdCompleted;
        public event Action<InterstitialAdNetwork, AdLocation, string> CustomInterstitialAdCompleted;
        public event Action<RewardedAdNetwork, AdLocation, string> CustomRewardedAdSkipped;
        public event Action<RewardedAdNetwork, AdLocation, string> CustomRewardedAdCompleted;

        public void Init(AdSettings settings)
        {
            if (isInitialized)
            {
                Debug.Log("TapJoy client is already initialized. Ignoring this call.");
                return;
            }

            // Set before any setup, so a second Init call takes the early return above.
            isInitialized = true;

            this.adSettings = settings;
            this.customInterstitialPlacements = new Dictionary<string, TJPlacement>();
            this.customRewardedPlacements = new Dictionary<string, TJPlacement>();

            // If Tapjoy is already connected, the placements are created now; otherwise creation
            // waits for the first connect success. The lambda stays subscribed, so each later
            // OnConnectSuccess replaces both default placements with new ones.
            if (Tapjoy.IsConnected)
                CreateDefaultAdPlacements(this.adSettings);
            else 
            Tapjoy.OnConnectSuccess += ()=>{
                CreateDefaultAdPlacements(this.adSettings);
            };

            SetupTapJoyEventCallbacks();
            SetupTapJoyPlacementEventCallbacks();
        }

        public bool IsReady()
        {
            // Both conditions are needed: LoadPlacement and ShowPlacement refuse to act when this
            // is false.
            return isInitialized && Tapjoy.IsConnected;
        }

        public void ShowBannerAd(BannerAdPosition position, BannerAdSize size)
        {
            Debug.Log(BANNER_UNSUPPORTED_MESSAGE);
        }

        public void HideBannerAd()
        {
            Debug.Log(BANNER_UNSUPPORTED_MESSAGE);
        }

        public void DestroyBannerAd()
        {
            Debug.Log(BANNER_UNSUPPORTED_MESSAGE);
        }

        public bool IsInterstitialAdReady(AdLocation location)
        {
            // Readiness comes from the default placement having content; a null placement counts
            // as not ready.
            return IsPlacementAvailable(this.defaultInterstitialPlacement); 
        }

        public void LoadInterstitialAd(AdLocation location)
        {
            // A placement that already has content is not requested again.
            if (IsInterstitialAdReady(location))
            {
                return;
            }

            
            this.LoadPlacement(this.defaultInterstitialPlacement);
        }

        public void ShowInterstitialAd(AdLocation location)
        {
            if (!IsInterstitialAdReady(location))
            {
                return;
            }
            ShowPlacement(this.defaultInterstitialPlacement);
        }

        public bool IsRewardedAdReady(AdLocation location)
        {
            return IsPlacementAvailable(this.defaultRewaredVideoPlacement);
        }

        public void LoadRewardedAd(AdLocation location)
        {
            if (IsRewardedAdReady(location))
            {
                return;
            }

            LoadPlacement(this.defaultRewaredVideoPlacement);
        }

        public void ShowRewardedAd(AdLocation location)
        {
            if (!IsRewardedAdReady(location))
            {
                return;
            }

            ShowPlacement(this.defaultRewaredVideoPlacement);
        }

        #endregion

        #region IAdClient members (multiple placements)
        
        public void ShowBannerAd(BannerAdPosition position, BannerAdSize size, string key)
        {
            Debug.Log(BANNER_UNSUPPORTED_MESSAGE);
        }

        public void HideBannerAd(string key)
        {
            Debug.Log(BANNER_UNSUPPORTED_MESSAGE);
        }

        public void DestroyBannerAd(string key)
        {
            Debug.Log(BANNER_UNSUPPORTED_MESSAGE);
        }

        public void LoadInterstitialAd(AdLocation location, string key)
        {   
            // The settings map each custom key to a Tapjoy placement name; an unknown key is
            // rejected before anything is created.
            Dictionary<string,string> placements = this.adSettings.TapJoyPlacements.CustomInterstitialPlacements;
            if (!placements.ContainsKey(key))
            {
                Debug.LogError("Tried to load an undefined interstitial ad. Key: " + key);
                return;
            }
            
            if (IsInterstitialAdReady(location, key))
            {
                return;
            }
            
            // If placement has not been created before, create it
            if (!this.customInterstitialPlacements.ContainsKey(key) || this.customInterstitialPlacements[key] == null)
            {
                // The placement is cached before LoadPlacement runs, so if the network is not
                // ready yet, a later call reuses it instead of creating another.
                this.customInterstitialPlacements[key] = TJPlacement.CreatePlacement(placements[key]);
            }
            LoadPlacement(this.customInterstitialPlacements[key]);
        }

        public bool IsInterstitialAdReady(AdLocation location, string key)
        {   
            // A key that was never loaded has no entry and so is never ready, which makes
            // ShowInterstitialAd do nothing for it.
            return this.customInterstitialPlacements != null && this.customInterstitialPlacements.ContainsKey(key) && IsPlacementAvailable(this.customInterstitialPlacements[key]);
        }

        public void ShowInterstitialAd(AdLocation location, string key)
        {
            if (!IsInterstitialAdReady(location, key))
            {
                return;
            }
            ShowPlacement(this.customInterstitialPlacements[key]);
        }

        public void LoadRewardedAd(AdLocation location, string key)
        {
            // Same flow as the custom interstitial load, using the rewarded-video key map and
            // cache.
            Dictionary<string,string> placements = this.adSettings.TapJoyPlacements.CustomRewardedVideoPlacements;
            if (!placements.ContainsKey(key))
            {
                Debug.LogError("Tried to load an undefined rewarded ad. Key: " + key);
                return;
            }
            
            if (IsRewardedAdReady(location, key))
            {
                return;
            }
            // If placement has not been created before, create it
            if (!this.customRewardedPlacements.ContainsKey(key) || this.customRewardedPlacements[key] == null)
            {
                this.customRewardedPlacements[key] = TJPlacement.CreatePlacement(placements[key]);
            }
            LoadPlacement(this.customRewardedPlacements[key]);
        }

        public bool IsRewardedAdReady(AdLocation location, string key)
        {
            // Same rule as the custom interstitial check: an unloaded key is never ready.
            return this.customRewardedPlacements != null && this.customRewardedPlacements.ContainsKey(key) && IsPlacementAvailable(this.customRewardedPlacements[key]);
        }

        public void ShowRewardedAd(AdLocation location, string key)
        {
            if (!IsRewardedAdReady(location, key))
            {
                return;
            }

            ShowPlacement(this.customRewardedPlacements[key]);
        }
        #endregion

        /// <summary>
        /// A negative interval ends the coroutine at once. Otherwise the first Connect runs
        /// immediately and then repeats every interval seconds until HandleOnConnectSuccess stops
        /// it; with an interval of 10, attempts happen at 0, 10 and 20 seconds.
        /// </summary>
        protected IEnumerator AutoReconnectCoroutine(float interval)
        {
            if (interval < 0)
                yield break;
            while (true)
            {
                Tapjoy.Connect();
                Debug.Log("Connecting to Tapjoy server...");
                yield return new WaitForSeconds(interval);
            }
        }

        protected virtual void CreateDefaultAdPlacements(AdSettings adSettings)
        {
            // Placement names come from the settings; these calls only create the objects, and
            // content is requested later by LoadPlacement.
            this.defaultInterstitialPlacement = TJPlacement.CreatePlacement(adSettings.TapJoyPlacements.InterstitialPlacement);
            this.defaultRewaredVideoPlacement = TJPlacement.CreatePlacement(adSettings.TapJoyPlacements.RewardedVideoPlacement);
        }

        /// <summary>
        /// Of these SDK handlers, only the connect success and failure handlers have bodies in this
        /// class.
        /// </summary>
        protected virtual void SetupTapJoyEventCallbacks()
        {
            Tapjoy.OnConnectSuccess += HandleOnConnectSuccess;
            Tapjoy.OnConnectFailure += HandleOnConnectFailure;
            Tapjoy.OnAwardCurrencyResponse += HandleOnAwardCurrencyResponse;
            Tapjoy.OnAwardCurrencyResponseFailure += HandleOnAwardCurrencyResponceFailure;
            Tapjoy.OnEarnedCurrency += HandleOnEarnedCurrency;
            Tapjoy.OnVideoComplete+= HandleTapJoyOnVideoComplete;
            Tapjoy.OnVideoError+= HandleTapJoyOnVideoError;
            Tapjoy.OnVideoStart+= HandleTapJoyOnVideoStart;
        }

        /// <summary>
        /// These TJPlacement events are static and fire for every placement, which is why
        /// completion is resolved later from the placement's name.
        /// </summary>
        protected virtual void SetupTapJoyPlacementEventCallbacks()
        {
            TJPlacement.OnContentDismiss += HandleOnContentDismiss;
            TJPlacement.OnContentReady += HandleOnContentReady;
            TJPlacement.OnContentShow += HandleOnContentShow;
            TJPlacement.OnPurchaseRequest += HandleOnPurchaseRequest;
            TJPlacement.OnRequestFailure += HandleOnRequestFailure;
            TJPlacement.OnRequestSuccess += HandleOnRequestSuccess;
            TJPlacement.OnRewardRequest += HandleOnRewardRequest;
            TJPlacement.OnVideoComplete += HandleTJPlacementOnVideoComplete;
            TJPlacement.OnVideoError += HandleTJPlacementOnVideoError;
            TJPlacement.OnVideoStart += HandleTJPlacementOnVideoStart;
        }

        protected virtual bool IsPlacementAvailable(TJPlacement placement)
        {
            return placement == null? false : placement.IsContentReady();
        }

        /// <summary>
        /// Network readiness is checked before the null check, so while Tapjoy is disconnected the
        /// null message is never logged.
        /// </summary>
        protected virtual void LoadPlacement(TJPlacement placement, string nullMessage="LoadPlacement, placement is null.")
        {
            if (!IsReady())
            {
                Debug.Log("The TapJoy network is not ready...");
                return;
            }
            
            if (placement == null)
            {
                Debug.Log(nullMessage);
                return;
            }

            placement.RequestContent();
        }

        protected virtual void ShowPlacement(TJPlacement placement, string nullMessage="ShowPlacement, placement is null.")
        {
            if (!IsReady())
            {
                Debug.Log("The TapJoy network is not ready...");
                return;
            }
            
            if (placement == null)
            {
                Debug.Log(nullMessage);
                return;
            }
            placement.ShowContent();
        }

        protected virtual void InvokePlacementCompleteEvent(TJPlacement placement)
        {
            // An adSettings value of null means Init never ran.
            if (this.adSettings == null || placement == null)
            {
                Debug.Log("Null value(s)!!!");
                return;
            }
            
            string name = placement.GetName();
            // Names are checked in a fixed order: default interstitial, default rewarded, then the
            // custom interstitial and rewarded caches. A custom placement whose name equals a
            // default name therefore raises the default event instead.
            if (adSettings.TapJoyPlacements.InterstitialPlacement.Equals(name))
            {
                if (this.InterstitialAdCompleted != null)
                {
                    this.InterstitialAdCompleted(InterstitialAdNetwork.TapJoy, AdLocation.Default);
                }
                return;
            }

            if (adSettings.TapJoyPlacements.RewardedVideoPlacement.Equals(name))
            {
                if (this.RewardedAdCompleted != null)
                {
                    this.RewardedAdCompleted(RewardedAdNetwork.TapJoy, AdLocation.Default);
                }
                return;
            }

            // Reverse lookup from the placement name to the settings key, so listeners receive the
            // key they used when loading.
            string loadedKey = GetLoadedPlacementKeyFromName(customInterstitialPlacements, name);
            if (!string.IsNullOrEmpty(loadedKey))
            {
                if (this.CustomInterstitialAdCompleted != null)
                {
                    this.CustomInterstitialAdCompleted(InterstitialAdNetwork.TapJoy, AdLocation.Default, loadedKey);
                }
                return;
            }
            
            loadedKey = GetLoadedPlacementKeyFromName(customRewardedPlacements, name);
            if (!string.IsNullOrEmpty(loadedKey))
            {
                if (this.CustomRewardedAdCompleted != null)
                {
                    this.CustomRewardedAdCompleted(RewardedAdNetwork.TapJoy, AdLocation.Default, loadedKey);
                }
                return;
            }

            // Reached when the name matches neither a default placement nor any cached custom
            // placement.
            Debug.LogWarning("Tried to invoke completed event of an unexpectd custom placement: " + name);
        }

        /// <summary>
        /// Scans every entry and returns the key of the first placement whose name matches; it
        /// returns null for a null map, an empty name, or no match.
        /// </summary>
        protected string GetLoadedPlacementKeyFromName(Dictionary<string,TJPlacement> loadedSource, string placementName)
        {
            if (loadedSource == null || string.IsNullOrEmpty(placementName))
            {
                return null;
            }
            
            foreach (var key in loadedSource)
            {
                if (key.Value.GetName().Equals(placementName))
                {
                    return key.Key;
                }
            }
            return null;
        }
        #region TapJoy callbacks

        void HandleOnConnectSuccess()
        {
            Debug.Log("Connect to TapJoy server successfully");
            // The flag is cleared together with stopping the coroutine, so a later failure can
            // start a new reconnect loop.
            if (isAutoReconnectCoroutineRunning) {
                isAutoReconnectCoroutineRunning = false;
                Helper.EndCoroutine(autoReconnectCoroutine);
            }
        }

        void HandleOnConnectFailure()
        {
            Debug.Log("Failed to connect to TapJoy server");
            // Only one reconnect loop runs at a time: repeated failures while the flag is set
            // start nothing new.
            if (adSettings.TapJoyAutoReconnect && !isAutoReconnectCoroutineRunning)
            {
                autoReconnectCoroutine = AutoReconnectCoroutine(adSettings.TapJoyAutoReconnectInterval);
                Helper.RunCoroutine(autoReconnectCoroutine);
                isAutoReconnectCoroutineRunning = true;
            }
        }

        void HandleOnAwardCurrencyResponse(string currencyName, int balance)
        {
        }

        void HandleOnAwardCurrencyResponceFailure(string errorMessage)
        {
        }

        void HandleOnEarnedCurrency(string currencyName, int amount)
        {
        }

        void HandleTapJoyOnVideoComplete()
        {
        }

        void HandleTapJoyOnVideoError(string errorMessage)
        {
        }

        void HandleTapJoyOnVideoStart()
        {
        }

        #endregion
        #region TJPlacement callbacks

        void HandleOnContentDismiss(TJPlacement placement)
        {
        }

        void HandleOnContentReady(TJPlacement placement)
        {
        }

        void HandleOnContentShow(TJPlacement placement)
        {
        }

        void HandleOnPurchaseRequest(TJPlacement placement, TJActionRequest request, string productId)
        {
        }

        void HandleOnRequestFailure(TJPlacement placement, string error)
        {
        }

        void HandleOnRequestSuccess(TJPlacement placement)
        {
        }

        void HandleOnRewardRequest(TJPlacement placement, TJActionRequest request, string itemId, int quantity)
        {
        }

        void HandleTJPlacementOnVideoComplete(TJPlacement placement)
        {
            // Video completion is the only placement event that reaches this client's completion
            // events.
            InvokePlacementCompleteEvent(placement);
        }

        void HandleTJPlacementOnVideoError(TJPlacement placement, string errorMessage)
        {
        }

        void HandleTJPlacementOnVideoStart(TJPlacement placement)
        {
        }

        #endregion
    }   
}

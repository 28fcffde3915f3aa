using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// The game's store listener. Persistent singleton: it initialises the store with the products
/// GameServices holds, buys and restores them, and applies what the store reports as owned:
/// ads removed, characters unlocked, the VIP subscription active.
/// </summary>
public class IAPurchaser : MonoBehaviour, IStoreListener
{
    public static IAPurchaser instance;

    public delegate void OnSubscriptionCheckEnd();
    public static event OnSubscriptionCheckEnd onSubscriptionCheckEndEvent;

    private IStoreController storeController;

    void Awake()
    {
        // The first instance survives scene loads and any later duplicate destroys itself
        if (!instance)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);

            InitializePurchasing();
        }
        else
        {
            Destroy(gameObject);
        }
    }

    private bool IsInitialized()
    {
        return storeController != null;
    }

    private void InitializePurchasing()
    {
        if (IsInitialized()) return;

        Debug.Log("[iap] Initializing store");

        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        // Remove ads and the characters
        foreach (string productId in GameServices.Products.Split(';'))
        {
            builder.AddProduct(productId, ProductType.NonConsumable);
        }

        // The subscription plans (the free trial is the weekly product)
        List<string> subscriptionIDs = new List<string>();
        foreach (PremiumSubscription.Type type in System.Enum.GetValues(typeof(PremiumSubscription.Type)))
        {
            string subscriptionID = GameServices.GetSubscriptionID(type);
            if (subscriptionIDs.Contains(subscriptionID)) continue;

            subscriptionIDs.Add(subscriptionID);
            builder.AddProduct(subscriptionID, ProductType.Subscription);
        }

        UnityPurchasing.Initialize(this, builder);
    }

    /// <summary>
    /// Ads are removed while the store reports a remove ads product owned (PremiumStatus reads the
    /// receipts) or the subscription held.
    /// </summary>
    public static bool AreAdsRemoved()
    {
        return PremiumStatus.IsOldPremiumActive() || PremiumStatus.IsNewPremiumActive() || PremiumSubscription.IsPrefsSubscriptionActive();
    }

    public void BuyLeapDayProduct(string productId)
    {
        Debug.Log("[iap] BuyLeapDayProduct: " + productId);

        if (!IsInitialized())
        {
            Debug.Log("[iap] BuyLeapDayProduct FAIL. Store not initialized.");
            InAppPurchaseListener.PurchaseFailed();
            return;
        }

        Product product = storeController.products.WithID(productId);
        if (product == null)
        {
            Debug.Log("[iap] BuyLeapDayProduct FAIL. Product not found: " + productId);
            InAppPurchaseListener.PurchaseFailed();
            return;
        }

        // The store answers with ProcessPurchase or OnPurchaseFailed
        storeController.InitiatePurchase(product);
    }

    public void RestorePurchases()
    {
        Debug.Log("[iap] RestorePurchases");

        if (!IsInitialized())
        {
            // The receipts are read once the store initializes
            InitializePurchasing();
            return;
        }

        CheckReceipts();

        if (PremiumStatus.IsOldPremiumActive() || PremiumStatus.IsNewPremiumActive())
        {
            AdsRemoved();
        }
    }

    //
    // STORE CALLBACKS
    //

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("[iap] Store initialized");
        storeController = controller;

        LoadPrices();
        CheckReceipts();
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("[iap] Store initialization failed: " + error);

        // The subscription keeps what the store said last time
        EndSubscriptionCheck();
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        string productId = e.purchasedProduct.definition.id;
        Debug.Log("[iap] Purchase complete: " + productId);

        if (IsInitialized())
        {
            PremiumStatus.CheckPremiumReceipt(storeController.products);
        }

        if (GameServices.IsRemoveAdsID(productId))
        {
            AdsRemoved();
        }
        else if (GameServices.IsSubscriptionID(productId))
        {
            PremiumSubscription.SetPrefsUserSubscription(true);
            InAppPurchaseListener.ActivateSubscription();
            AdsRemoved();
        }
        else if (CharacterManager.instance != null)
        {
            CharacterManager.instance.unlockCharacterWithIAP(productId);
        }

        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Debug.Log("[iap] Purchase failed: " + (product != null ? product.definition.id : "?") + ", reason: " + failureReason);
        InAppPurchaseListener.PurchaseFailed();
    }

    // The prices the store gives, shown on the chest and the character screen
    private void LoadPrices()
    {
        foreach (Product product in storeController.products.all)
        {
            if (product.metadata == null || string.IsNullOrEmpty(product.metadata.localizedPriceString)) continue;

            string productId = product.definition.id;
            Globals.characterPrices[productId] = product.metadata.localizedPriceString;
            Globals.characterPricesCodes[productId] = product.metadata.isoCurrencyCode;

            if (GameServices.IsRemoveAdsID(productId))
            {
                Globals.removeAdsPrice = product.metadata.localizedPriceString;
                Globals.currencySymbol = product.metadata.isoCurrencyCode;
            }
        }
    }

    //
    // RECEIPTS
    //

    // Reads what the store says is owned: remove ads, characters and the subscription
    private void CheckReceipts()
    {
        PremiumStatus.CheckPremiumReceipt(storeController.products);

        foreach (Product product in storeController.products.all)
        {
            string productId = product.definition.id;
            if (!product.hasReceipt || GameServices.IsRemoveAdsID(productId) || GameServices.IsSubscriptionID(productId)) continue;

            if (CharacterManager.instance != null)
            {
                CharacterManager.instance.unlockCharacterWithIAP(productId, false);
            }
        }

        CheckSubscription();
    }

    private void CheckSubscription()
    {
        bool subscribed = false;
        foreach (Product product in storeController.products.all)
        {
            if (product.hasReceipt && GameServices.IsSubscriptionID(product.definition.id))
            {
                subscribed = true;
            }
        }

        if (subscribed)
        {
            PremiumSubscription.SetPrefsUserSubscription(true);
        }
        else if (PremiumSubscription.IsPrefsSubscriptionActive())
        {
            // The subscription ended; a remove ads product still owned keeps the ads removed
            Debug.Log("[iap] Subscription no longer owned");
            if (PremiumStatus.IsNewPremiumActive())
            {
                PremiumSubscription.SetPrefsUserSubscription(false);
            }
            else
            {
                AdsManager.RemovePremiumSubscription();
            }
        }

        EndSubscriptionCheck();
    }

    private void EndSubscriptionCheck()
    {
        if (onSubscriptionCheckEndEvent != null) onSubscriptionCheckEndEvent();
    }

    private void AdsRemoved()
    {
        if (AdsManager.instance != null)
        {
            AdsManager.instance.RemoveAds();
        }

        // Same as the title screen does on a first run with ads removed
        if (PremiumCheckpoint.CURRENT_MODE.Equals(PremiumCheckpoint.MODE.NONE))
        {
            PremiumCheckpoint.Activate();
        }
        PlayerPrefs.Save();

        InAppPurchaseListener.OpenWaitingChest();
    }
}

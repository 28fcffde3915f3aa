using UnityEngine;

/// <summary>
/// What waits on a purchase: the chest or checkpoint that opens once ads are removed, the
/// subscription-activated event, and the estimate of what an ad is worth.
/// </summary>
public static class InAppPurchaseListener
{
    // Set by the IAP chest before it starts a purchase; cleared by restore and when the purchase ends
    public static TwoChests checkpointLogic;
    public static IAPChest iapChest;

    public delegate void OnActivateSubscription();
    public static event OnActivateSubscription onActivateSubscriptionEvent;

    // Average revenue of a thousand ads, in US dollars
    private const float INTERSTITIAL_ECPM_USD = 4.0f;
    private const float REWARDED_ECPM_USD = 8.0f;

    /// <summary>
    /// Called by IAPurchaser when the store reports the subscription bought.
    /// </summary>
    public static void ActivateSubscription()
    {
        Debug.Log("[iap] Subscription activated");
        if (onActivateSubscriptionEvent != null) onActivateSubscriptionEvent();
    }

    /// <summary>
    /// Ads were removed: opens the chest that started the purchase, or else unlocks its checkpoint.
    /// </summary>
    public static void OpenWaitingChest()
    {
        if (iapChest != null)
        {
            iapChest.actuallyOpenChest();
        }
        else if (checkpointLogic != null)
        {
            checkpointLogic.unlockCheckpoint();
        }

        ClearWaiting();
    }

    public static void PurchaseFailed()
    {
        ClearWaiting();

        // Lets the character screen scroll and buy again
        if (CharacterSelector.instance != null)
        {
            CharacterSelector.instance.processingIAP = false;
        }
    }

    private static void ClearWaiting()
    {
        checkpointLogic = null;
        iapChest = null;
    }

    /// <summary>
    /// Estimated value of a thousand ads of one kind. The store gives prices but no exchange
    /// rates, so the value is in dollars whatever the player's currency; the currency is logged
    /// with it.
    /// </summary>
    public static float getECPMValueForCurrency(string currency, bool isInterstitial, bool log)
    {
        float ecpm = isInterstitial ? INTERSTITIAL_ECPM_USD : REWARDED_ECPM_USD;

        if (log)
        {
            Debug.Log("[iap] eCPM " + (isInterstitial ? "interstitial" : "rewarded") + ": " + ecpm + " USD (player currency: " + (string.IsNullOrEmpty(currency) ? "unknown" : currency) + ")");
        }

        return ecpm;
    }
}

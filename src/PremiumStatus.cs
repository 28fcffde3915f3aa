/*
 * Works out the player's premium tier from store receipts and a stored subscription flag.
 * CheckPremiumReceipt caches whether the old or new remove-ads products have receipts.
 * GetCurrentPremiumState then picks the tier from those cached flags, and the string helpers map
 * that tier to a label or a short suffix.
 */
using UnityEngine;
using UnityEngine.Purchasing;

public static class PremiumStatus
{
    public enum State { NONE, BASIC, OLD_PREMIUM, NEW_PREMIUM, VIP_SUBSCRIPTION }

    /// <summary>
    /// Both arrays are indexed by State, so their entries must follow the enum order; NONE maps to
    /// "Error" and "E", but GetCurrentPremiumState never returns it.
    /// </summary>
    static string[] stateString = new string[] { "Error", "Basic", "OldPremium", "NewPremium", "VIPSubscription" };
    static string[] stateSuffix = new string[] { "E", "-", "OP", "P", "S" };

    static private string GetPremiumStateString(State premiumStatus)
    {
        return stateString[(int)premiumStatus];
    }

    static private string GetPremiumStateSuffix(State premiumStatus)
    {
        return stateSuffix[(int)premiumStatus];
    }

    /// <summary>
    /// False until CheckPremiumReceipt runs; until then both premium flags read false.
    /// </summary>
    static bool CHECK_PREMIUM_RECEIPT = false;

    static bool OLD_PREMIUM_ACTIVE = false;
    static bool NEW_PREMIUM_ACTIVE = false;

    public static void CheckPremiumReceipt(ProductCollection products)
    {
        CHECK_PREMIUM_RECEIPT = true;

        OLD_PREMIUM_ACTIVE = GetOldPremiumReceipt(products);
        NEW_PREMIUM_ACTIVE = GetNewPremiumReceipt(products);
    }

    public static bool IsOldPremiumActive()
    {
        return OLD_PREMIUM_ACTIVE;
    }

    public static bool IsNewPremiumActive()
    {
        return NEW_PREMIUM_ACTIVE;
    }

    static bool GetOldPremiumReceipt(ProductCollection products)
    {
        // WithID can return null when the ID is not in the collection, hence the null checks; a
        // receipt on either the full-price or the discount old ID counts.
        Product oldPremiumItem = products.WithID(GameServices.GetRemoveAdsProductID(GameServices.RemoveAdsIDs.OLD_ID));
        Product oldPremiumDiscountItem = products.WithID(GameServices.GetRemoveAdsProductID(GameServices.RemoveAdsIDs.OLD_ID_DISCOUNT));

        if (oldPremiumItem != null && oldPremiumItem.hasReceipt)
        {
            Debug.Log("OLD REMOVE ADS ID ACTIVE (HAS RECEIPT)");
            return true;
        }
        else if (oldPremiumDiscountItem != null && oldPremiumDiscountItem.hasReceipt)
        {
            Debug.Log("OLD REMOVE ADS WITH DISCOUNT ID ACTIVE (HAS RECEIPT)");
            return true;
        }

        return false;
    }

    static bool GetNewPremiumReceipt(ProductCollection products)
    {
        Product newPremiumItem = products.WithID(GameServices.GetRemoveAdsProductID(GameServices.RemoveAdsIDs.NEW_ID));

        if (newPremiumItem != null && newPremiumItem.hasReceipt)
        {
            Debug.Log("NEW REMOVE ADS ID ACTIVE (HAS RECEIPT)");
            return true;
        }

        return false;
    }

    public static PremiumStatus.State GetCurrentPremiumState()
    {
        // Only logs a warning and still answers from the cached flags, so before the receipt check
        // the result is either subscription or basic.
        if (!CHECK_PREMIUM_RECEIPT)
        {
            Debug.Log("[premium-status] Warning!! The receipt has not been fetch (for old and new premium ids)!!");
            Debug.Log("[premium-status] Results for Current Premium State might not be accurate...");
        }

        // The order sets precedence: a player with both an old and a new receipt is OLD_PREMIUM,
        // and any receipt outranks the subscription.
        if (IsOldPremiumActive()) return PremiumStatus.State.OLD_PREMIUM;
        if (IsNewPremiumActive()) return PremiumStatus.State.NEW_PREMIUM;
        if (PremiumSubscription.IsPrefsSubscriptionActive()) return PremiumStatus.State.VIP_SUBSCRIPTION;

        return PremiumStatus.State.BASIC;
    }

   

    public static string GetCurrentStateString()
    {
        return GetPremiumStateString(GetCurrentPremiumState());
    }

    public static string GetCurrentStateSuffix()
    {
        return GetPremiumStateSuffix(GetCurrentPremiumState());
    }

}

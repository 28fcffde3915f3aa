using UnityEngine;

/// <summary>
/// The VIP subscription: its plans, whether the player holds it (a flag in PlayerPrefs that only
/// the store's answer sets, through IAPurchaser) and whether it is on offer (a remote value).
/// </summary>
public static class PremiumSubscription
{
    // FREE_TRIAL and WEEKLY are the same store product (see GameServices.androidSubscriptionIDs)
    public enum Type { FREE_TRIAL, WEEKLY, MONTHLY, YEARLY }

    private static bool IS_ENABLED = true;

    //PlayerPrefs
    private const string prefsSubscription = "PremiumSubscription";

    //Debug panel (SwitchDebugButtonCanvas ENABLE_SUBSCRIPTION and FORCE_ACTIVE_VIP)
    private const string prefsForceAvailable = "DES";
    private const string prefsForceVIP = "DFAV";

    //Remote config
    private const bool DEFAULT_AVAILABLE_VALUE = true;
    private static bool AVAILABLE_REMOTE_VALUE = DEFAULT_AVAILABLE_VALUE;
    private const string AVAILABLE_REMOTE_STRING = "SUBSCRIPTION_AVAILABLE";

    // The subscription is on offer: it can be bought, and the VIP upsells may show
    public static bool IsAvailable()
    {
        return IS_ENABLED && (AVAILABLE_REMOTE_VALUE || IsAvailableSubscriptionForced());
    }

    // On offer, and neither held nor shown as held by the debug panel
    public static bool IsAvailableButNotActive()
    {
        return IsAvailable() && !IsPrefsSubscriptionActive() && !IsSubscriptionVIPForced();
    }

    /// <summary>
    /// The player holds the subscription, as the store reported it the last time it was asked.
    /// </summary>
    public static bool IsPrefsSubscriptionActive()
    {
        return PlayerPrefs.GetInt(prefsSubscription, Enums.GetInt(Enums.Value.DISABLED)) == Enums.GetInt(Enums.Value.ENABLED);
    }

    public static void SetPrefsUserSubscription(bool active)
    {
        Debug.Log("[premium-subscription] Subscription active: " + active);
        PlayerPrefs.SetInt(prefsSubscription, active ? Enums.GetInt(Enums.Value.ENABLED) : Enums.GetInt(Enums.Value.DISABLED));
        PlayerPrefs.Save();
    }

    public static void LoadRemoteValue()
    {
        AVAILABLE_REMOTE_VALUE = RemoteSettings.GetBool(AVAILABLE_REMOTE_STRING, DEFAULT_AVAILABLE_VALUE);
        Debug.Log("--PremiumSubscription AVAILABLE_REMOTE_VALUE: " + AVAILABLE_REMOTE_VALUE);
    }

    //
    // DEBUG
    //

    // Offers the subscription even when the remote value does not; buying it still goes through the store
    public static bool IsAvailableSubscriptionForced()
    {
        return PlayerPrefs.GetInt(prefsForceAvailable, 0) == 1;
    }

    public static void EnableAvailableForceSubscription()
    {
        PlayerPrefs.SetInt(prefsForceAvailable, 1);
        PlayerPrefs.Save();
    }

    public static void DisableAvailableForceSubscription()
    {
        PlayerPrefs.SetInt(prefsForceAvailable, 0);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Debug view of a VIP player: the panel shows it and the VIP offer is hidden. It grants
    /// nothing; IsPrefsSubscriptionActive still answers only what the store reported.
    /// </summary>
    public static bool IsSubscriptionVIPForced()
    {
        return PlayerPrefs.GetInt(prefsForceVIP, 0) == 1;
    }

    public static void ToggleForcedVIP(bool forced)
    {
        PlayerPrefs.SetInt(prefsForceVIP, forced ? 1 : 0);
        PlayerPrefs.Save();
    }
}

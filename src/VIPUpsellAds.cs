/*
 * Counts interstitial ads to decide when a VIP subscription upsell may show: AddAdCount arms the
 * flag once at least VIP_UPSELL_RATE ads were counted before the current one, and ShowUpsell
 * zeroes the count and disarms it.
 */
using System;


public static class VIPUpsellAds
{
    public enum Type
    {
        NONE = 0,
        INFO = 1,
        NO_ADS = 2,
        CHARACTER_GOLDEN = 3,
        CHARACTER_MUSCLE = 4,
        CHARACTER_ROBOT = 5,
        POWERUP_INVINCIBILITY = 6,
        POWERUP_IRONSUIT = 7,
        POWERUP_YELLOWPET = 8,
        POWERUP_TORNADOPET = 9
    }

    private static int VIP_UPSELL_RATE = 3;
    private static int INTERSTITIAL_AD_COUNT;
    private static bool IS_VIP_UPSELL_ACTIVE = true;

    private static void ResetAdCount()
    {
        INTERSTITIAL_AD_COUNT = 0;
        IS_VIP_UPSELL_ACTIVE = false;
    }

    public static void AddAdCount()
    {
        // Tests the count before incrementing it, so with a rate of 3, the 4th call after a reset
        // is the first to arm the flag.
        IS_VIP_UPSELL_ACTIVE = INTERSTITIAL_AD_COUNT >= VIP_UPSELL_RATE;
        INTERSTITIAL_AD_COUNT++;
    }

    public static bool ShouldShowUpsell()
    {
        return PremiumSubscription.IsAvailableButNotActive() && IS_VIP_UPSELL_ACTIVE;
    }

    public static void ShowUpsell()
    {
        ResetAdCount();
    }

    public static void CloseUpsell()
    {
    }

    public static bool IsDebugActive()
    {
        return false;
    }
}

/*
 * Extension methods that translate the library's BannerAdPosition values into the position enums
 * of the AdMob and MoPub SDKs, one switch per SDK that maps each position case by case.
 */
using GoogleMobileAds.Api;
using DFP = GoogleMobileAds.Api;

namespace EasyMobile
{
    internal static class BannerAdPositionMethods
    {
        /// <summary>
        /// Converts the EM ad position to AdMob ad position.
        /// </summary>
        /// <returns>The AdMob ad position.</returns>
        /// <param name="pos">Position.</param>
        public static DFP.AdPosition ToAdMobAdPosition(this BannerAdPosition pos)
        {
            switch (pos)
            {
                case BannerAdPosition.Top: return DFP.AdPosition.Top;
                case BannerAdPosition.Bottom: return DFP.AdPosition.Bottom;
                case BannerAdPosition.TopLeft: return DFP.AdPosition.TopLeft;
                case BannerAdPosition.TopRight: return DFP.AdPosition.TopRight;
                case BannerAdPosition.BottomLeft: return DFP.AdPosition.BottomLeft;
                case BannerAdPosition.BottomRight: return DFP.AdPosition.BottomRight;
                // Any value not listed falls back to the top position.
                default: return DFP.AdPosition.Top;
            }
        }

        /// <summary>
        /// Converts the EM ad position to mopub ad position.
        /// </summary>
        /// <returns>The mopub ad position.</returns>
        /// <param name="adPosition">Ad position.</param>
        public static MoPubBase.AdPosition ToMoPubAdPosition(this BannerAdPosition adPosition)
        {
            switch (adPosition)
            {
                case BannerAdPosition.Top: return MoPubBase.AdPosition.TopCenter;
                case BannerAdPosition.Bottom: return MoPubBase.AdPosition.BottomCenter;
                case BannerAdPosition.TopLeft: return MoPubBase.AdPosition.TopLeft;
                case BannerAdPosition.TopRight: return MoPubBase.AdPosition.TopRight;
                case BannerAdPosition.BottomLeft: return MoPubBase.AdPosition.BottomLeft;
                case BannerAdPosition.BottomRight: return MoPubBase.AdPosition.BottomRight;
                // Top and Bottom map to the centered top and bottom slots; any unlisted value
                // falls back to Centered rather than Top, unlike the AdMob mapping.
                default: return MoPubBase.AdPosition.Centered;
            }
        }
    }
}

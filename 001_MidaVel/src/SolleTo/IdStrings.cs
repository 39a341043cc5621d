/*
 * Holds the AdMob app ids and the per-format ad unit ids for Android and iOS, which AdmobIds reads
 * by platform.
 */
using System.Collections.Generic;

namespace SolleTo
{
    public static class IdStrings
    {
        public static readonly string appId_android = "YOUR_ANDROID_ADMOB_APP_ID";

        public static readonly string appId_ios = "YOUR_IOS_ADMOB_APP_ID";

        /// <summary>
        /// Only Banner, Interstitial and RewardedVideo have entries. Looking up any other format
        /// through the indexer throws KeyNotFoundException.
        /// </summary>
        public static readonly Dictionary<PVAdService.AdFormat, string> adUnits_android = new Dictionary<PVAdService.AdFormat, string>()
        {
            { PVAdService.AdFormat.Banner, "YOUR_ANDROID_BANNER_AD_UNIT_ID" },
            { PVAdService.AdFormat.Interstitial, "YOUR_ANDROID_INTERSTITIAL_AD_UNIT_ID" },
            { PVAdService.AdFormat.RewardedVideo, "YOUR_ANDROID_REWARDED_VIDEO_AD_UNIT_ID" },
        };

        /// <summary>
        /// Has the same three keys as the Android table, so a format that resolves on one platform
        /// also resolves on the other.
        /// </summary>
        public static readonly Dictionary<PVAdService.AdFormat, string> adUnits_ios = new Dictionary<PVAdService.AdFormat, string>()
        {
            { PVAdService.AdFormat.Banner, "YOUR_IOS_BANNER_AD_UNIT_ID" },
            { PVAdService.AdFormat.Interstitial, "YOUR_IOS_INTERSTITIAL_AD_UNIT_ID" },
            { PVAdService.AdFormat.RewardedVideo, "YOUR_IOS_REWARDED_VIDEO_AD_UNIT_ID" },
        };
    }
}

/*
 * Asks Google Mobile Ads for an ad of a format: a new interstitial, or the SDK's one rewarded
 * video. The ad is kept in the shared container and hooked to the events handler, which tells the
 * request listeners when it has loaded or failed.
 */
using GoogleMobileAds.Api;
using PVAdService;
using UnityEngine;

namespace SolleTo
{
    public class AdmobRequester
    {
        private readonly AdContainer ads;
        private readonly AdEventsHandler adEvents;

        public AdmobRequester(AdContainer ads, AdEventsHandler adEvents)
        {
            this.ads = ads;
            this.adEvents = adEvents;
        }

        public void RequestAd(AdFormat format)
        {
            if (format == AdFormat.Interstitial)
            {
                // An interstitial plays once; each request loads a new one in place of the old.
                if (ads.interstitialAd != null)
                {
                    ads.interstitialAd.Destroy();
                }
                ads.interstitialAd = new InterstitialAd(AdmobIds.GetAdUnitId(format));
                adEvents.RegisterEvents(ads.interstitialAd);
                ads.interstitialAd.LoadAd(new AdRequest.Builder().Build());
            }
            else if (format == AdFormat.RewardedVideo)
            {
                ads.rewardedVideoAd = RewardBasedVideoAd.Instance;
                adEvents.RegisterEvents(ads.rewardedVideoAd);
                ads.rewardedVideoAd.LoadAd(new AdRequest.Builder().Build(), AdmobIds.GetAdUnitId(format));
            }
            else
            {
                Debug.LogError("format not supported, " + format);
            }
        }
    }
}

/*
 * Shared holder for the current rewarded video and interstitial ad objects.
 */
using GoogleMobileAds.Api;
namespace SolleTo
{

    public class AdContainer
    {
        public RewardBasedVideoAd rewardedVideoAd;
        public InterstitialAd interstitialAd;
    }
}

/*
 * Shows the loaded ad of a format from the shared container; the events handler tells the play
 * listeners when it opens, rewards and closes. AdmobController only asks for loaded ads.
 */
using PVAdService;
using UnityEngine;

namespace SolleTo
{
    public class AdmobPlayer
    {
        private readonly AdContainer ads;

        // The requester hooked each ad to the events handler when it asked for it.
        public AdmobPlayer(AdContainer ads, AdEventsHandler adEvents)
        {
            this.ads = ads;
        }

        public void PlayAd(AdFormat format)
        {
            if (format == AdFormat.Interstitial)
            {
                ads.interstitialAd.Show();
            }
            else if (format == AdFormat.RewardedVideo)
            {
                ads.rewardedVideoAd.Show();
            }
            else
            {
                Debug.LogError("format not supported, " + format);
            }
        }
    }
}

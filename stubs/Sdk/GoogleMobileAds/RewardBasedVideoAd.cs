// Stand-in for Google Mobile Ads' RewardBasedVideoAd (legacy API): one shared video ad that loads after a short delay and plays as a full-screen ad (AdScreen) by raising opening, started, rewarded (only when watched to its end) and closed on later frames.
using System;
using System.Collections;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class RewardBasedVideoAd
    {
        private static RewardBasedVideoAd instance;
        private bool loaded;

        private RewardBasedVideoAd()
        {
        }

        public static RewardBasedVideoAd Instance
        {
            get
            {
                if (instance == null) instance = new RewardBasedVideoAd();
                return instance;
            }
        }

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdStarted;
        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;
        // Never raised: nobody clicks the stand-in's ads.
#pragma warning disable CS0067
        public event EventHandler<EventArgs> OnAdLeavingApplication;
#pragma warning restore CS0067

        public void LoadAd(AdRequest request, string adUnitId)
        {
            AdRunner.Run(Load(adUnitId));
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        public void Show()
        {
            if (!loaded)
            {
                Debug.Log("Reward based video ad is not ready to be shown");
                return;
            }
            loaded = false;
            AdRunner.Run(Play());
        }

        private IEnumerator Load(string adUnitId)
        {
            yield return new WaitForSeconds(AdRunner.LoadSeconds);

            if (string.IsNullOrEmpty(adUnitId))
            {
                if (OnAdFailedToLoad != null) OnAdFailedToLoad(this, new AdFailedToLoadEventArgs { Message = "Invalid ad unit id" });
                yield break;
            }
            loaded = true;
            if (OnAdLoaded != null) OnAdLoaded(this, EventArgs.Empty);
        }

        private IEnumerator Play()
        {
            yield return null;
            if (OnAdOpening != null) OnAdOpening(this, EventArgs.Empty);
            yield return null;
            if (OnAdStarted != null) OnAdStarted(this, EventArgs.Empty);
            bool watched = false;
            yield return AdScreen.Play("RewardedVideoAd", toEnd => watched = toEnd);
            // The reward is always type "reward" and amount 1, for any ad unit, unlike the SDK,
            // where the reward comes from the ad unit's settings on the ad server.
            if (watched && OnAdRewarded != null) OnAdRewarded(this, new Reward { Type = "reward", Amount = 1 });
            yield return null;
            if (OnAdClosed != null) OnAdClosed(this, EventArgs.Empty);
        }
    }
}

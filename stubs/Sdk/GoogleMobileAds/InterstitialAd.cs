// Stand-in for Google Mobile Ads' InterstitialAd (legacy API): loads after a short delay, then plays as a full-screen ad (AdScreen) by raising opening and, when the ad ends or is closed, closed.
using System;
using System.Collections;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class InterstitialAd
    {
        private readonly string adUnitId;
        private bool loaded;
        private bool destroyed;

        public InterstitialAd(string adUnitId)
        {
            this.adUnitId = adUnitId;
        }

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;
        // Never raised: nobody clicks the stand-in's ads.
#pragma warning disable CS0067
        public event EventHandler<EventArgs> OnAdLeavingApplication;
#pragma warning restore CS0067

        public void LoadAd(AdRequest request)
        {
            AdRunner.Run(Load());
        }

        public bool IsLoaded()
        {
            return loaded && !destroyed;
        }

        public void Show()
        {
            if (!IsLoaded())
            {
                Debug.Log("Interstitial ad is not ready to be shown");
                return;
            }
            loaded = false;
            AdRunner.Run(Play());
        }

        public void Destroy()
        {
            destroyed = true;
        }

        private IEnumerator Load()
        {
            // Loading always takes LoadSeconds of game time and succeeds for any non-empty ad unit
            // id, unlike the SDK, which fetches an ad over the network and can fail for other
            // reasons.
            yield return new WaitForSeconds(AdRunner.LoadSeconds);
            if (destroyed) yield break;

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
            yield return AdScreen.Play("InterstitialAd", toEnd => { });
            if (OnAdClosed != null) OnAdClosed(this, EventArgs.Empty);
        }
    }
}

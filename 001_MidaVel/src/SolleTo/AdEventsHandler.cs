/*
 * Turns Google Mobile Ads events into calls on two listener sets: request listeners hear whether a
 * format became available, play listeners hear when an ad opens, rewards and closes. The
 * RegisterEvents methods hook one ad object each, and the dummy methods replay the same handler
 * sequences with no ad involved. The handlers loop over a copy of the set, so a listener may
 * unregister from inside its callback. Close notifications are passed on two frames late through a
 * coroutine started by AdService.StartCo.
 */
using System;
using GoogleMobileAds.Api;
using UnityEngine;
using System.Collections.Generic;
using PVAdService;

namespace SolleTo
{
    public class AdEventsHandler
    {
        /// <summary>
        /// HashSets, so registering the same listener twice stores it once and removing an absent
        /// one does nothing.
        /// </summary>
        private HashSet<IRequestCallback> requestListeners = new HashSet<IRequestCallback>();
        private HashSet<IPlayCallback> playerListeners = new HashSet<IPlayCallback>();

        internal void RegisterRequestEvents(IRequestCallback listener)
        {
            requestListeners.Add(listener);
        }


        internal void UnregisterRequestEvents(IRequestCallback listener)
        {
            requestListeners.Remove(listener);
        }

        internal void RegisterPlayEvents(IPlayCallback listener)
        {
            playerListeners.Add(listener);
        }

        internal void UnregisterPlayEvents(IPlayCallback listener)
        {
            playerListeners.Remove(listener);
        }

        /// <summary>
        /// Interstitial replays opened then closed; rewarded replays opened, rewarded with amount
        /// 1, then closed. Other formats do nothing, and the close still arrives two frames later.
        /// </summary>
        internal void FireDummyAdPlayedEvents(AdFormat format)
        {
            Debug.Log("dummy play ads");
            if (format == AdFormat.Interstitial)
            {
                HandleOnAdOpenedInterstitial(this, new EventArgs());
                HandleOnAdClosedInterstitial(this, new EventArgs());
            }
            else if (format == AdFormat.RewardedVideo)
            {
                HandleRewardBasedVideoOpened(this, new EventArgs());
                HandleRewardBasedVideoRewarded(this, new Reward() { Amount = 1, Type = "fake editor reward" });
                HandleRewardBasedVideoClosed(this, new EventArgs());
            }
        }

        /// <summary>
        /// Reports the format as loaded to request listeners; formats other than these two are
        /// ignored.
        /// </summary>
        internal void FireDummyAdRequestedEvents(AdFormat request)
        {
            if (request == AdFormat.Interstitial)
            {
                HandleOnAdLoadedInterstitial(this, new EventArgs());
            }
            else if (request == AdFormat.RewardedVideo)
            {
                HandleRewardBasedVideoLoaded(this, new EventArgs());
            }
        }

        /// <summary>
        /// Tells every request listener the format is unavailable, the same outcome as a failed
        /// load.
        /// </summary>
        internal void RequestTimedOut(AdFormat format)
        {
            Debug.Log("admob request did timeout " + format);
            var tempListener = new HashSet<IRequestCallback>(requestListeners);
            foreach (var listener in tempListener)
            {
                listener.OnAdNotAvailable(format);
            }
        }

        /// <summary>
        /// Each handler is removed before being added, so calling this repeatedly on the same ad
        /// leaves exactly one subscription per event.
        /// </summary>
        public void RegisterEvents(InterstitialAd interstitialAd)
        {
            Debug.Log("RegisterEvents interstitial ad");
            interstitialAd.OnAdLoaded -= HandleOnAdLoadedInterstitial;
            interstitialAd.OnAdLoaded += HandleOnAdLoadedInterstitial;
            interstitialAd.OnAdFailedToLoad -= HandleOnAdFailedToLoadInterstitial;
            interstitialAd.OnAdFailedToLoad += HandleOnAdFailedToLoadInterstitial;
            interstitialAd.OnAdOpening -= HandleOnAdOpenedInterstitial;
            interstitialAd.OnAdOpening += HandleOnAdOpenedInterstitial;
            interstitialAd.OnAdClosed -= HandleOnAdClosedInterstitial;
            interstitialAd.OnAdClosed += HandleOnAdClosedInterstitial;
        }
        private void HandleOnAdLoadedInterstitial(object sender, EventArgs args)
        {
            Debug.Log("Interstitial loaded");
            var tempListener = new HashSet<IRequestCallback>(requestListeners);
            foreach (var listener in tempListener)
            {
                listener.OnAdAvailable(AdFormat.Interstitial);
            }
        }

        private void HandleOnAdFailedToLoadInterstitial(object sender, AdFailedToLoadEventArgs args)
        {
            Debug.LogError("interstitial failed to load, " + args.Message);
            var tempListener = new HashSet<IRequestCallback>(requestListeners);
            foreach (var listener in tempListener)
            {
                listener.OnAdNotAvailable(AdFormat.Interstitial);
            }
        }

        private void HandleOnAdOpenedInterstitial(object sender, EventArgs args)
        {
            Debug.Log("Interstitial opened");
            var tempListener = new HashSet<IPlayCallback>(playerListeners);
            foreach (var listener in tempListener)
            {
                listener.OnAdWatchStarted(AdFormat.Interstitial);
            }
        }

        private void HandleOnAdClosedInterstitial(object sender, EventArgs args)
        {
            Debug.Log("Interstitial closed");
            // Closing only schedules the coroutine; listeners are not told during this call.
            AdService.StartCo(HandleOnAdClosedInterstitialCo());
        }

        private System.Collections.IEnumerator HandleOnAdClosedInterstitialCo()
        {
            // Two frame yields before listeners hear OnAdClosed.
            yield return null;
            yield return null;
            Debug.Log("HandleOnAdClosedInterestitial from AdmobRequester");
            var tempListener = new HashSet<IPlayCallback>(playerListeners);
            foreach (var listener in tempListener)
            {
                listener.OnAdClosed(AdFormat.Interstitial);
            }
        }

        /// <summary>
        /// Same remove-then-add pattern as the interstitial overload, and it also covers started
        /// and rewarded events.
        /// </summary>
        public void RegisterEvents(RewardBasedVideoAd videoAd)
        {
            videoAd.OnAdLoaded -= HandleRewardBasedVideoLoaded;
            videoAd.OnAdLoaded += HandleRewardBasedVideoLoaded;
            videoAd.OnAdFailedToLoad -= HandleRewardBasedVideoFailedToLoad;
            videoAd.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
            videoAd.OnAdOpening -= HandleRewardBasedVideoOpened;
            videoAd.OnAdOpening += HandleRewardBasedVideoOpened;
            videoAd.OnAdStarted -= HandleRewardBasedVideoStarted;
            videoAd.OnAdStarted += HandleRewardBasedVideoStarted;
            videoAd.OnAdRewarded -= HandleRewardBasedVideoRewarded;
            videoAd.OnAdRewarded += HandleRewardBasedVideoRewarded;
            videoAd.OnAdClosed -= HandleRewardBasedVideoClosed;
            videoAd.OnAdClosed += HandleRewardBasedVideoClosed;
        }

        private void HandleRewardBasedVideoLoaded(object sender, EventArgs args)
        {
            Debug.Log("Rewarded video loaded");
            var tempListener = new HashSet<IRequestCallback>(requestListeners);
            foreach (var listener in tempListener)
            {
                listener.OnAdAvailable(AdFormat.RewardedVideo);
            }
        }

        private void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
        {
            Debug.Log("Rewarded video failed to load MSG: " + args.Message);
            var tempListener = new HashSet<IRequestCallback>(requestListeners);
            foreach (var listener in tempListener)
            {
                listener.OnAdNotAvailable(AdFormat.RewardedVideo);
            }
        }

        private void HandleRewardBasedVideoOpened(object sender, EventArgs args)
        {
            Debug.Log("Rewarded video opened");
            var tempListener = new HashSet<IPlayCallback>(playerListeners);
            foreach (var listener in tempListener)
            {
                listener.OnAdWatchStarted(AdFormat.RewardedVideo);
            }
        }

        /// <summary>
        /// Also sends OnAdWatchStarted, so listeners can get it both here and on opening for one
        /// video.
        /// </summary>
        private void HandleRewardBasedVideoStarted(object sender, EventArgs args)
        {
            Debug.Log("Rewarded video started");
            var tempListener = new HashSet<IPlayCallback>(playerListeners);
            foreach (var listener in tempListener)
            {
                listener.OnAdWatchStarted(AdFormat.RewardedVideo);
            }
        }

        private void HandleRewardBasedVideoClosed(object sender, EventArgs args)
        {
            Debug.Log("Rewarded video closed");
            AdService.StartCo(HandleRewardBasedVideoClosedCo());
        }

        private System.Collections.IEnumerator HandleRewardBasedVideoClosedCo()
        {
            yield return null;
            yield return null;
            var tempListener = new HashSet<IPlayCallback>(playerListeners);
            foreach (var listener in tempListener)
            {
                listener.OnAdClosed(AdFormat.RewardedVideo);
            }
        }

        /// <summary>
        /// The reward amount and type are not passed on; listeners only learn the format.
        /// </summary>
        private void HandleRewardBasedVideoRewarded(object sender, Reward args)
        {
            Debug.Log("Rewarded video watched");
            var tempListener = new HashSet<IPlayCallback>(playerListeners);
            foreach (var listener in tempListener)
            {
                listener.OnAdWatched(AdFormat.RewardedVideo);
            }
        }
    }
}

/*
 * Logs ad events for debugging: it polls AdmobController.ads every half second and subscribes
 * logging handlers to any new rewarded video or interstitial object it finds. Each handler writes
 * to the Unity log and forwards the same text to a single static sink set through Register.
 * AdmobController must be constructed before Start runs, because it reads AdmobController.ads
 * directly.
 */
using System;
using System.Collections;
using UnityEngine;
using GoogleMobileAds.Api;
using SolleTo;


public class AdmobDebugEvents : MonoBehaviour
{

    /// <summary>
    /// The last ad objects hooked; compared by reference so each new object is subscribed once.
    /// </summary>
    RewardBasedVideoAd videoAd;
    InterstitialAd interstitialAd;
    /// <summary>
    /// Static, so one sink is shared by every instance of this component.
    /// </summary>
    static Action<string> eventHandler;

    /// <summary>
    /// Runs as a coroutine for as long as the component is active, checking twice a second.
    /// </summary>
    IEnumerator Start()
    {
        while (true)
        {
            // Only a non-null object different from the one already hooked triggers registration.
            if (AdmobController.ads.rewardedVideoAd != null && videoAd != AdmobController.ads.rewardedVideoAd)
            {
                videoAd = AdmobController.ads.rewardedVideoAd;
                RegisterEvents(videoAd);
            }

            if (AdmobController.ads.interstitialAd != null && interstitialAd != AdmobController.ads.interstitialAd)
            {
                interstitialAd = AdmobController.ads.interstitialAd;
                RegisterEvents(interstitialAd);
            }

            yield return new WaitForSeconds(.5f);
        }
    }

    private void RegisterEvents(InterstitialAd interstitialAd)
    {
        string msg = "RegisterEvents interstitial ad";
        Debug.Log(msg);
        if (eventHandler != null)
        {
            eventHandler (msg);
        }
        // Handlers are only added; the reference check in Start keeps each object from being
        // hooked twice.
        interstitialAd.OnAdLoaded += HandleOnAdLoadedInterstitial;
        interstitialAd.OnAdFailedToLoad += HandleOnAdFailedToLoadInterstitial;
        interstitialAd.OnAdOpening += HandleOnAdOpenedInterstitial;
        interstitialAd.OnAdClosed += HandleOnAdClosedInterstitial;
        // Also logs leaving the application, which AdEventsHandler does not subscribe to.
        interstitialAd.OnAdLeavingApplication += HandleOnAdLeavingApplicationInterstitial;
    }
    public void HandleOnAdLoadedInterstitial(object sender, EventArgs args)
    {
        string msg = "interstitial Loaded";
        Debug.Log(msg);
        if (eventHandler != null)
        {
            eventHandler(msg);
        }
    }

    public void HandleOnAdFailedToLoadInterstitial(object sender, AdFailedToLoadEventArgs args)
    {
        string msg = "interstitial failed to load, " + args.Message;
        Debug.Log(msg);
        if (eventHandler != null)
        {
            eventHandler(msg);
        }
    }

    public void HandleOnAdOpenedInterstitial(object sender, EventArgs args)
    {
        string msg = "interstitial opened";
        Debug.Log(msg);
        if (eventHandler != null)
        {
            eventHandler(msg);
        }
    }

    public void HandleOnAdClosedInterstitial(object sender, EventArgs args)
    {
        string msg = "interstitial closed";
        Debug.Log(msg);
        if (eventHandler != null)
        {
            eventHandler(msg);
        }
    }

    public void HandleOnAdLeavingApplicationInterstitial(object sender, EventArgs args)
    {
        string msg = "interstitial LeftApplication";
        Debug.Log(msg);
        if (eventHandler != null)
        {
            eventHandler(msg);
        }
    }

    private void RegisterEvents(RewardBasedVideoAd videoAd)
    {
        string msg = "RegisterEvents video ad";
        Debug.Log(msg);
        if (eventHandler != null)
        {
            eventHandler(msg);
        }
        videoAd.OnAdLoaded += HandleRewardBasedVideoLoaded;
        videoAd.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
        videoAd.OnAdOpening += HandleRewardBasedVideoOpened;
        videoAd.OnAdStarted += HandleRewardBasedVideoStarted;
        videoAd.OnAdRewarded += HandleRewardBasedVideoRewarded;
        videoAd.OnAdClosed += HandleRewardBasedVideoClosed;
        videoAd.OnAdLeavingApplication += HandleRewardBasedVideoLeftApplication;
    }

    /// <summary>
    /// Replaces any earlier sink, so only the latest registered action receives messages.
    /// </summary>
    internal static void Register(Action<string> logOut)
    {
        eventHandler = logOut;
    }

    /// <summary>
    /// Clears the sink only when the caller passes the currently set delegate, so an old caller
    /// cannot remove a newer one.
    /// </summary>
    internal static void Unregister(Action<string> logOut)
    {
        if (eventHandler == logOut)
        {
            eventHandler = null;
        }
    }

    public void HandleRewardBasedVideoLoaded(object sender, EventArgs args)
    {
        string msg = "RewardBasedVideo Loaded";
        Debug.Log(msg);
        if (eventHandler != null)
        {
            eventHandler(msg);
        }
    }

    public void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        string msg = "RewardBasedVideo FailedToLoad MSG: " + args.Message;
        Debug.Log(msg);
        if (eventHandler != null)
        {
            eventHandler(msg);
        }
    }

    public void HandleRewardBasedVideoOpened(object sender, EventArgs args)
    {
        string msg = "RewardBasedVideo Opened";
        Debug.Log(msg);
        if (eventHandler != null)
        {
            eventHandler(msg);
        }
    }

    public void HandleRewardBasedVideoStarted(object sender, EventArgs args)
    {
        string msg = "RewardBasedVideo Started";
        Debug.Log(msg);
        if (eventHandler != null)
        {
            eventHandler(msg);
        }
    }

    public void HandleRewardBasedVideoClosed(object sender, EventArgs args)
    {
        string msg = "RewardBasedVideo Closed";
        Debug.Log(msg);
        if (eventHandler != null)
        {
            eventHandler(msg);
        }
    }

    public void HandleRewardBasedVideoRewarded(object sender, Reward args)
    {
        string type = args.Type;
        // The amount is formatted with the default ToString, e.g. "RewardBasedVideo Rewarded for 1
        // coins".
        double amount = args.Amount;
        string msg =
            "RewardBasedVideo Rewarded for " + amount.ToString() + " " + type;
        Debug.Log(msg);
        if (eventHandler != null)
        {
            eventHandler(msg);
        }
    }

    public void HandleRewardBasedVideoLeftApplication(object sender, EventArgs args)
    {
        string msg = "RewardBasedVideo LeftApplication";
        Debug.Log(msg);
        if (eventHandler != null)
        {
            eventHandler(msg);
        }
    }
}

/*
 * Implements IAdService on top of Google Mobile Ads. The constructor builds the event handler, ad
 * container, requester and player, wiring the same container and handler into both, and keeps all
 * four in static fields that other code reads, such as the debug logger. It then initialises the
 * SDK with the app id. Constructing another instance replaces every static.
 */
using GoogleMobileAds.Api;
using PVAdService;
using UnityEngine;

namespace SolleTo
{
    public class AdmobController : IAdService
    {
        public static AdEventsHandler adEvents;
        public static AdContainer ads;
        public static AdmobRequester requester;
        public static AdmobPlayer player;

        public AdmobController()
        {
            adEvents = new AdEventsHandler();
            ads = new AdContainer();
            requester = new AdmobRequester(ads, adEvents);
            player = new AdmobPlayer(ads, adEvents);
            MobileAds.Initialize(AdmobIds.GetAdmobAppId());
        }

        /// <summary>
        /// True only when the ad object exists and reports loaded; unknown formats log an error and
        /// return false.
        /// </summary>
        public bool HasAd(AdFormat format)
        {
            if (format == AdFormat.RewardedVideo)
            {
                return ads.rewardedVideoAd != null && ads.rewardedVideoAd.IsLoaded();
            }
            if (format == AdFormat.Interstitial)
            {
                Debug.Log("Checking if ad is available from AdmobController: " + (ads.interstitialAd != null && ads.interstitialAd.IsLoaded()));
                return ads.interstitialAd != null && ads.interstitialAd.IsLoaded();
            }
            Debug.LogError("format not supported, " + format);
            return false;
        }

        public void PlayAd(AdFormat format)
        {
            // Playback is only forwarded when HasAd confirms a loaded ad, so the player never sees
            // an unloaded one.
            if (!HasAd(format))
            {
                Debug.LogError("cant play ad, ad not loaded, " + format);
                return;
            }
            player.PlayAd(format);
        }

        public void RequestAd(AdFormat format)
        {
            requester.RequestAd(format);
        }

        /// <summary>
        /// Both register methods return this so registrations can be chained.
        /// </summary>
        public IAdService RegisterRequestCallback(IRequestCallback callback)
        {
            adEvents.RegisterRequestEvents(callback);
            return this;
        }

        public void UnregisterRequestCallback(IRequestCallback callback)
        {
            adEvents.UnregisterRequestEvents(callback);
        }

        public IAdService RegisterPlayerCallback(IPlayCallback callback)
        {
            adEvents.RegisterPlayEvents(callback);
            return this;
        }

        public void UnregisterPlayerCallback(IPlayCallback callback)
        {
            adEvents.UnregisterPlayEvents(callback);
        }
    }
}

using GoogleMobileAds.Api;
using System;


namespace GoogleMobileAds.Common
{
    // An ad loader client responding to events when loading native ads.
    public interface IAdLoaderClient {

        // Occurs when an ad has failed to load.
        event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        // Occurs when a custom native template ad has loaded.
        event EventHandler<CustomNativeEventArgs> OnCustomNativeTemplateAdLoaded;

        // Loads an native ad for the specified ad unit id and targeting.
        void LoadAd(AdRequest request);
    }
}

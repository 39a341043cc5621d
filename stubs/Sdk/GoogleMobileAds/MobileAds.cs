// Stand-in for Google Mobile Ads (GoogleMobileAds.Api, legacy API): start-up, ad requests and the event arguments; Gender and NativeAdType are in the game's GoogleMobileAds folder.
using System;
using System.Collections;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        public static string AppId { get; private set; }

        public static void Initialize(string appId)
        {
            AppId = appId;
            Debug.Log("MobileAds initialized with app id " + appId);
        }
    }

    public class AdRequest
    {
        private AdRequest()
        {
        }

        public class Builder
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class Reward : EventArgs
    {
        public string Type { get; set; }
        public double Amount { get; set; }
    }

    public class CustomNativeEventArgs : EventArgs
    {
    }

    // Runs the ads' timing on the engine's frames.
    internal class AdRunner : MonoBehaviour
    {
        // Game seconds from a request to the ad being loaded, and an ad's playing time.
        internal const float LoadSeconds = 0.5f;
        internal const float PlaySeconds = 1f;

        private static AdRunner instance;

        internal static void Run(IEnumerator routine)
        {
            if (instance == null)
            {
                GameObject runner = new GameObject("GoogleMobileAds");
                DontDestroyOnLoad(runner);
                instance = runner.AddComponent<AdRunner>();
            }
            instance.StartCoroutine(routine);
        }
    }
}

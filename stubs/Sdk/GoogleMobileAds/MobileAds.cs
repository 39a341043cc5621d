// Stand-in for Google Mobile Ads (GoogleMobileAds.Api, legacy API): start-up, ad requests, the event arguments and the full-screen ad; Gender and NativeAdType are in the game's GoogleMobileAds folder.
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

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
        internal const float PlaySeconds = 5f;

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

    // A full-screen ad: an object on top of every scene ("InterstitialAd", "RewardedVideoAd") with its text and
    // a close button ("CloseAdButton"). It plays for PlaySeconds; ended hears true when it ran to its end, false
    // when the close button was tapped first. Either way it is gone then.
    internal static class AdScreen
    {
        internal static IEnumerator Play(string name, Action<bool> ended)
        {
            GameObject view = new GameObject(name);
            UnityEngine.Object.DontDestroyOnLoad(view);
            Canvas canvas = view.AddComponent<Canvas>();
            canvas.overrideSorting = true;
            canvas.sortingOrder = short.MaxValue;
            GameObject text = new GameObject("Text");
            text.transform.SetParent(view.transform);
            text.AddComponent<Text>().text = "Advertisement";
            GameObject close = new GameObject("CloseAdButton");
            close.transform.SetParent(view.transform);
            bool closed = false;
            close.AddComponent<Button>().onClick.AddListener(() => closed = true);
            float end = Time.time + AdRunner.PlaySeconds;
            while (!closed && Time.time < end) yield return null;
            UnityEngine.Object.Destroy(view);
            ended(!closed);
        }
    }
}

/*
 * Runs an on-screen ad test panel. Its buttons request or play interstitial and rewarded-video ads
 * through AdService.Service, and register this component as the request or play callback. Each
 * action and callback writes a line into a rotating set of Text fields through LogOut.
 * AdmobDebugEvents messages reach the same log only while the component is enabled, because
 * OnEnable and OnDisable add and remove LogOut.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

public class AdmobDebugView : MonoBehaviour, PVAdService.IRequestCallback, PVAdService.IPlayCallback
{
    [SerializeField]
    private GameObject view;

    [SerializeField]
    private Statusfield statusInterstitial;

    [SerializeField]
    private Statusfield statusRewardedVideo;

    [SerializeField]
    private Statusfield statusNativeAd;

    [SerializeField]
    private Text[] textFields;

    /// <summary>
    /// Built in Awake from textFields. LogOut dequeues from it, so with an empty textFields array
    /// every log call throws InvalidOperationException.
    /// </summary>
    private Queue<Text> textFieldsQueue;

    /// <summary>
    /// Set false when a rewarded video starts and true once it is watched. OnAdClosed reads it to
    /// tell a finished video from an aborted one.
    /// </summary>
    private bool rewardedVideoWatched;

    public void OnOpenAdmobPanelClick()
    {
        view.SetActive(true);
        // Enabling the component runs OnEnable, which starts listening for debug events.
        // OnCloseClick disables it again.
        this.enabled = true;
    }

    public void OnCloseClick()
    {
        view.SetActive(false);
        this.enabled = false;
    }

    private void Awake()
    {
        textFieldsQueue = new Queue<Text>(textFields);
        Destroy(gameObject);
    }

    void OnEnable()
    {
        AdmobDebugEvents.Register(LogOut);
    }

    void OnDisable()
    {
        AdmobDebugEvents.Unregister(LogOut);
    }

    private void Start()
    {
        // Starts the panel hidden and the component disabled, so Update and event logging stay off
        // until the panel is opened.
        OnCloseClick();
    }

    void Update()
    {
        SetStatus(PVAdService.AdFormat.Interstitial, statusInterstitial);
        SetStatus(PVAdService.AdFormat.RewardedVideo, statusRewardedVideo);
        statusNativeAd.SetStatus(PVAdService.AdFormat.NativeAd.ToString() + ": Not loaded", Color.red);
    }

    void SetStatus(PVAdService.AdFormat adFormat, Statusfield statusField)
    {
    }

    [Serializable]
    private class Statusfield
    {
        [SerializeField]
        private Image background;

        [SerializeField]
        private Text statusText;

        public void SetStatus(string status, Color color)
        {
            background.color = color;
            statusText.text = status;
        }
    }

    /// <summary>
    /// Reuses the oldest field. With three fields, messages A, B and C fill them, and D overwrites
    /// A's field. Moving that field to the last sibling puts the newest line at the end of the
    /// layout.
    /// </summary>
    private void LogOut(string message)
    {
        var removedText = textFieldsQueue.Dequeue();
        removedText.text = message;
        textFieldsQueue.Enqueue(removedText);
        removedText.rectTransform.SetAsLastSibling();
    }

    public void RequestVideo()
    {
        Request(PVAdService.AdFormat.RewardedVideo);
    }

    public void RequestInterstitial()
    {
        Request(PVAdService.AdFormat.Interstitial);
    }

    private void Request(PVAdService.AdFormat format)
    {
        LogOut("admob view: Request " + format.ToString());
        // Registers this view before requesting, so OnAdAvailable or OnAdNotAvailable report the
        // result here.
        AdService.Service.RegisterRequestCallback(this).RequestAd(format);
    }

    public void PlayVideo()
    {
        Play(PVAdService.AdFormat.RewardedVideo);
    }

    public void PlayInterstitial()
    {
        Play(PVAdService.AdFormat.Interstitial);
    }

    private void Play(PVAdService.AdFormat format)
    {
        LogOut("admob view: Play " + format.ToString());
        // Plays only when the service reports a loaded ad. Otherwise it only logs, and no play
        // callback follows.
        if(AdService.Service.HasAd(format))
        {
            AdService.Service.RegisterPlayerCallback(this).PlayAd(format);
        }
        else
        {
            LogOut("admob view: ad not loaded " + format.ToString());
        }
    }

    public void OnAdAvailable(PVAdService.AdFormat adFormat)
    {
        LogOut("admob view: ad available " + adFormat.ToString());
    }

    public void OnAdNotAvailable(PVAdService.AdFormat adFormat)
    {
        LogOut("admob view: ad not available " + adFormat.ToString());
    }

    public void OnAdWatched(PVAdService.AdFormat adFormat)
    {
        if(adFormat == PVAdService.AdFormat.RewardedVideo)
        {
            rewardedVideoWatched = true;
        }

        LogOut("admob view: ad watched" + adFormat.ToString());
    }

    /// <summary>
    /// Only rewarded videos are checked against rewardedVideoWatched. Any other format is logged as
    /// watched when closed.
    /// </summary>
    public void OnAdClosed(PVAdService.AdFormat adFormat)
    {
        if(adFormat == PVAdService.AdFormat.RewardedVideo)
        {
            if(rewardedVideoWatched)
            {
                LogOut("admob view: ad closed and watched: " + adFormat.ToString());
            }
            else
            {
                LogOut("admob view: ad closed and aborted: " + adFormat.ToString());
            }
        }
        else
        {
            LogOut("admob view: ad closed and watched: " + adFormat.ToString());
        }
    }

    public void OnAdWatchStarted(PVAdService.AdFormat adFormat)
    {
        if(adFormat == PVAdService.AdFormat.RewardedVideo)
        {
            rewardedVideoWatched = false;
        }

        LogOut("admob view: ad watch started " + adFormat.ToString());
    }
}

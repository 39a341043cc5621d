/*
 * The house ("Melririx") videos as an ad service (AdService.MelririxService). The videos are the
 * URLs of the shipped list Resources "MelririxVideos" (one a line). It has an ad while one of them
 * has not been watched to its end; PlayAd plays the first such video in the MelririxAdsPopup and
 * remembers it in storage once watched. Play listeners hear started, watched (only to the end) and
 * closed.
 */
using System.Collections.Generic;
using MidaVel.Plugin.Backend;
using PVAdService;
using UnityEngine;

public class MelririxAdService : IAdService, IMelririxAdsImplementation
{
    /// <summary>
    /// Storage key of the watched list; ClearAllWatchedMelririxVideos deletes it, so every shipped
    /// video counts as unwatched again.
    /// </summary>
    private const string WATCHED_KEY = "MelririxVideosWatched";

    /// <summary>
    /// Sets, so registering the same callback twice keeps one entry and one notification.
    /// </summary>
    private readonly HashSet<IRequestCallback> requestCallbacks = new HashSet<IRequestCallback>();
    private readonly HashSet<IPlayCallback> playCallbacks = new HashSet<IPlayCallback>();
    private readonly List<string> videoUrls = new List<string>();

    public MelririxAdService()
    {
        // Without the resource the list stays empty and HasAd is false for every format.
        TextAsset list = Resources.Load<TextAsset>("MelririxVideos");
        if (list != null)
        {
            foreach (string line in list.text.Split('\n'))
            {
                // Trimming drops a trailing '\r' from Windows line ends, and blank lines are
                // skipped.
                if (line.Trim().Length > 0)
                {
                    videoUrls.Add(line.Trim());
                }
            }
        }
    }

    private string NextVideo()
    {
        // Videos play in list order; Find gives null once every URL is in the watched list.
        return videoUrls.Find(url => !HasVideoBeenSeen(url));
    }

    public bool HasAd(AdFormat format)
    {
        // Only the house video format can have an ad here.
        return format == AdFormat.MelririxVideoAd && NextVideo() != null;
    }

    public void PlayAd(AdFormat format)
    {
        if (!HasAd(format))
        {
            Debug.LogError("cant play ad, no house video, " + format);
            return;
        }
        // The URL is captured in the popup callback, so the video that actually played is
        // recorded.
        string url = NextVideo();
        // A copy is iterated so a listener may unregister itself during the call.
        foreach (IPlayCallback callback in new List<IPlayCallback>(playCallbacks))
        {
            callback.OnAdWatchStarted(format);
        }
        PopupUtility.OpenPopup(GetPopupName(), new MelririxAdsPopupVO
        {
            Url = url,
            OnVideoEndedCallback = watched => OnVideoEnded(url, watched)
        });
    }

    private void OnVideoEnded(string url, bool watched)
    {
        if (watched)
        {
            // Recorded before listeners run, so one that calls HasAd already sees the next video.
            RegisterMelririxVideoWatched(url);
        }
        foreach (IPlayCallback callback in new List<IPlayCallback>(playCallbacks))
        {
            if (watched)
            {
                // Each listener hears watched before closed; a stopped video only sends closed.
                callback.OnAdWatched(AdFormat.MelririxVideoAd);
            }
            callback.OnAdClosed(AdFormat.MelririxVideoAd);
        }
    }

    public void RequestAd(AdFormat format)
    {
        foreach (IRequestCallback callback in new List<IRequestCallback>(requestCallbacks))
        {
            // Every registered listener gets the same answer, computed from storage each time.
            if (HasAd(format))
            {
                callback.OnAdAvailable(format);
            }
            else
            {
                callback.OnAdNotAvailable(format);
            }
        }
    }

    public IAdService RegisterRequestCallback(IRequestCallback callback)
    {
        requestCallbacks.Add(callback);
        return this;
    }

    public void UnregisterRequestCallback(IRequestCallback callback)
    {
        requestCallbacks.Remove(callback);
    }

    public IAdService RegisterPlayerCallback(IPlayCallback callback)
    {
        playCallbacks.Add(callback);
        return this;
    }

    public void UnregisterPlayerCallback(IPlayCallback callback)
    {
        playCallbacks.Remove(callback);
    }

    // The watched URLs are kept in storage, one a line.
    private List<string> WatchedVideos()
    {
        // With nothing stored, registering "a" writes "\na"; RemoveEmptyEntries drops the empty
        // first piece, giving ["a"].
        return new List<string>(PVStorage.GetString(WATCHED_KEY, string.Empty).Split(new[] { '\n' }, System.StringSplitOptions.RemoveEmptyEntries));
    }

    public bool HasVideoBeenSeen(string url)
    {
        return WatchedVideos().Contains(url);
    }

    public void RegisterMelririxVideoWatched(string url)
    {
        // An already seen URL is not appended again.
        if (!HasVideoBeenSeen(url))
        {
            PVStorage.SetString(WATCHED_KEY, string.Join("\n", WatchedVideos()) + "\n" + url);
        }
    }

    public void ClearAllWatchedMelririxVideos()
    {
        PVStorage.DeleteKey(WATCHED_KEY);
    }

    public string GetPopupName()
    {
        return PopupNames.MelririxAdsPopup;
    }

    public IAdService GetService()
    {
        return this;
    }
}

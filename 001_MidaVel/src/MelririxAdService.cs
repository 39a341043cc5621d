/*
 * The house ("Melririx") videos as an ad service (AdService.MelririxService). It knows no house
 * videos yet, so it never has an ad: a request is answered "not available" and the game falls back
 * on AdMob's rewarded video.
 */
using System.Collections.Generic;
using PVAdService;
using UnityEngine;

public class MelririxAdService : IAdService
{
    private readonly HashSet<IRequestCallback> requestCallbacks = new HashSet<IRequestCallback>();
    private readonly HashSet<IPlayCallback> playCallbacks = new HashSet<IPlayCallback>();

    public bool HasAd(AdFormat format)
    {
        return false;
    }

    public void PlayAd(AdFormat format)
    {
        Debug.LogError("cant play ad, no house video, " + format);
    }

    public void RequestAd(AdFormat format)
    {
        foreach (IRequestCallback callback in new List<IRequestCallback>(requestCallbacks))
        {
            callback.OnAdNotAvailable(format);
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
}

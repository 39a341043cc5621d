/*
 * The game's ads. Service plays AdMob's interstitials and rewarded videos (SolleTo.AdmobController
 * on Google Mobile Ads); MelririxService plays the house videos. Each is made on first use. The ad
 * code has no MonoBehaviour of its own, so StartCo runs its coroutines on a runner object that
 * survives scene loads.
 */
using System.Collections;
using PVAdService;
using SolleTo;
using UnityEngine;

public static class AdService
{
    private static IAdService service;
    private static IAdService melririxService;
    private static AdServiceRunner runner;

    public static IAdService Service
    {
        get
        {
            if (service == null)
            {
                service = new AdmobController();
            }
            return service;
        }
    }

    public static IAdService MelririxService
    {
        get
        {
            if (melririxService == null)
            {
                melririxService = new MelririxAdService();
            }
            return melririxService;
        }
    }

    public static void StartCo(IEnumerator routine)
    {
        if (runner == null)
        {
            GameObject runnerObject = new GameObject("AdService");
            Object.DontDestroyOnLoad(runnerObject);
            runner = runnerObject.AddComponent<AdServiceRunner>();
        }
        runner.StartCoroutine(routine);
    }
}

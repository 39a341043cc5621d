/*
 * Builds one backend at startup, keeps this object across scene loads and exposes the backend's
 * stored objects through typed getters. When "BackendInitialized" arrives, it compares the app
 * version with the minimum from game settings and reports the result. It then waits for
 * "IdentityCreated" and, for Facebook logins, for "GotFacebookData", whose payload becomes a
 * Facebook id game event. Each handler registers the next one, so the chain runs in that order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using MidaVel.Plugin;
using MidaVel.Plugin.Backend;
using PVBackendLogic;
using PVBackendLogic.Events;
using PVBackendLogic.Interfaces;


public class BackendAdapter : MonoBehaviour
{
    /// <summary>
    /// Assigned in Start, so it is null for callers that run before this component starts.
    /// </summary>
    public static BackendAdapter Instance { get; private set; }
    public static Dictionary<string, PVResourceData> Resources { get; private set; }
    private GameVersionData versionData;
    private PVBackend _backend;

    public static class NotificationIds
    {
        public const string DoesGameNeedUpdate = "doesGameNeedUpdate";
    }

    public static class ResourceIds
    {
        public const string Player = "player";
        public const string GameSettings = "gameSettings";
    }

    private void Start()
    {
        DontDestroyOnLoad(gameObject);
        Instance = this;
        CreateBackend();
        Notifications.Instance.Register("BackendInitialized", CheckGameVersion);
    }

    private void CreateBackend()
    {
        // Makes repeated calls no-ops, so only one PVBackend object is created per adapter.
        if (_backend != null)
        {
            return;
        }

        PVSettings.CreateInstance(6, 4, "https://wordsoup-gs.example/");

        PVBackend backend = (new GameObject("PVBackend")).AddComponent<PVBackend>();
        _backend = backend;

        var factory = new ResourceVersionFactory();
        
        // The player resource uses the base URL plus "/app" with the flag set; every other
        // resource version from the factory uses the bare base URL with the flag cleared.
        versionData = new GameVersionData("Ordsuppe", "1.0.0",
            new PVResourceData(factory.GetPlayerResourceVersion(), PVSettings.Instance.GameBackendBaseURL + "/app", true),
            factory.GetResourceVersions().Select(rv =>
                new PVResourceData(rv, PVSettings.Instance.GameBackendBaseURL, false)),
            new[] { typeof(Player).Assembly });
        backend.Initialize(versionData, factory.GetGameTimers());
    }

    public void LogOut(Action<bool> callBack)
    {
        _backend.Logout(callBack);
    }
    public T GetObjectData<T>(string key)
    {
        // A direct cast: a stored object of another type throws InvalidCastException.
        return (T) _backend.GetObjectData(key);
    }
    public Player GetPlayer()
    {
       return (Player)_backend.GetObjectData(ResourceIds.Player);
    }
    public GameSettings GetGameSettings()
    {
        return (GameSettings)_backend.GetObjectData(ResourceIds.GameSettings);
    }

    private void CheckGameVersion(object payload)
    {
        Notifications.Instance.Register("IdentityCreated", SendStartGameEvent);
        bool needsUpdate = false;
        var settings = GetObjectData<GameSettings>(ResourceIds.GameSettings);
         // A null or empty minimum skips the check and leaves needsUpdate false. Example: minimum
         // "1.2.0" with app "1.1.5" gives needsUpdate true, and a string that Version cannot parse
         // throws.
         if (!string.IsNullOrEmpty(settings.minRequiredVersion))
        {
            var minVersion = new Version(settings.minRequiredVersion);
            var currentVersion = new Version(Application.version);
            needsUpdate = currentVersion < minVersion;

            if (needsUpdate)
            {
                Notifications.Instance.DispatchGameEvent(new GameNeedsUpdateEvent
                {
                    CurrentVersion = currentVersion.ToString(),
                    RequiredVersion = minVersion.ToString()
                });
            }
        }    

        if (IdentityBackend.Instance.LoggedInWithFB)
        {
            FBHelper.GetSelf();
        }

        // Dispatched whether or not an update is needed, so listeners always receive the outcome
        // as a bool.
        Notifications.Instance.Dispatch(NotificationIds.DoesGameNeedUpdate, needsUpdate);
    }

    private void SendStartGameEvent(object payload)
    {
        if (IdentityBackend.Instance.LoggedInWithFB)
        {
            // Registered before GetSelf, so a reply dispatched during that call is still handled.
            Notifications.Instance.Register("GotFacebookData", SendFacebookIdEvent);
            FBHelper.GetSelf();
        }
    }

    private void SendFacebookIdEvent(object payload)
    {
        Notifications.Instance.DispatchGameEvent(new FacebookIdEvent() { facebookId = payload.ToString() });
        // Unregistering after the first payload sends one Facebook id event per registration.
        Notifications.Instance.Unregister("GotFacebookData", SendFacebookIdEvent);
    }
}

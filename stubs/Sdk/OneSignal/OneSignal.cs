// Stand-in for the OneSignal push SDK (OneSignal, 2.x style): start-up waiting for the user's consent when required, and posted notifications kept in order.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class OneSignal
{
    public delegate void OnPostNotificationSuccess(Dictionary<string, object> response);
    public delegate void OnPostNotificationFailure(Dictionary<string, object> response);

    public class UnityBuilder
    {
        public string appID;

        public void EndInit()
        {
            AppId = appID;
            initRequested = true;
            StartIfAllowed();
        }
    }

    public static string AppId { get; private set; }
    public static bool RequiresUserPrivacyConsent { get; private set; }
    public static bool UserProvidedConsent { get; private set; }
    public static bool Initialized { get; private set; }
    public static readonly List<Dictionary<string, object>> PostedNotifications = new List<Dictionary<string, object>>();

    private static bool initRequested;

    public static void SetRequiresUserPrivacyConsent(bool required)
    {
        RequiresUserPrivacyConsent = required;
    }

    public static void UserDidProvideConsent(bool consent)
    {
        UserProvidedConsent = consent;
        Debug.Log("OneSignal: user consent " + (consent ? "given" : "revoked"));
        StartIfAllowed();
    }

    public static UnityBuilder StartInit(string appID)
    {
        return new UnityBuilder { appID = appID };
    }

    public static void PostNotification(Dictionary<string, object> data, OnPostNotificationSuccess onSuccess = null, OnPostNotificationFailure onFailure = null)
    {
        if (!Initialized)
        {
            Debug.LogWarning("OneSignal: not started, notification not posted");
            if (onFailure != null) onFailure(new Dictionary<string, object> { { "error", "OneSignal is not initialized" } });
            return;
        }

        PostedNotifications.Add(data);
        Debug.Log("OneSignal: notification posted");
        // The notification goes only to PostedNotifications, and the success answer with a new id
        // and one recipient is made up here, where the SDK posts it to OneSignal's servers and
        // passes on their response.
        if (onSuccess != null) onSuccess(new Dictionary<string, object> { { "id", Guid.NewGuid().ToString() }, { "recipients", 1 } });
    }

    private static void StartIfAllowed()
    {
        if (Initialized || !initRequested || (RequiresUserPrivacyConsent && !UserProvidedConsent)) return;
        Initialized = true;
        Debug.Log("OneSignal started with app id " + AppId);
    }
}

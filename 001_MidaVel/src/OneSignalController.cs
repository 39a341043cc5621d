/*
 * Posts the game's own push notifications through OneSignal: a notification made from a OneSignal
 * template, sent to this device after a delay (the daily spin's reminder). OneSignal posts only once
 * it has started (PVOneSignal, with the player's consent); otherwise the post fails and is logged.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class OneSignalController : Singleton<OneSignalController>
{
    public class PushNotification
    {
        public readonly string templateId;

        public PushNotification(string templateId)
        {
            this.templateId = templateId;
        }
    }

    public void PostNotification(PushNotification notification, int delaySeconds)
    {
        var data = new Dictionary<string, object>
        {
            { "template_id", notification.templateId },
            { "send_after", DateTime.UtcNow.AddSeconds(delaySeconds).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture) + " GMT+0000" }
        };

        OneSignal.PostNotification(data,
            response => Debug.Log("Push notification " + notification.templateId + " scheduled in " + delaySeconds + " s"),
            response => Debug.LogWarning("Push notification " + notification.templateId + " not scheduled: " + string.Join(", ", response)));
    }
}

/*
 * Starts OneSignal with privacy consent required, and grants that consent when
 * "PushNotificationsAccepted" is notified.
 */
using MidaVel.Plugin.Backend;
using UnityEngine;

public class PVOneSignal : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        OneSignal.SetRequiresUserPrivacyConsent(true);
        OneSignal.StartInit("ONESIGNAL_APP_ID").EndInit();
        Notifications.Instance.Register("PushNotificationsAccepted", o => OneSignal.UserDidProvideConsent(true));
    }
}

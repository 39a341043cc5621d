/*
 * Result codes for sending backend events, and callback delegates for notifications with or
 * without a name.
 */
using UnityEngine;
using LitJson;


namespace MidaVel.Plugin.Backend
{
    public enum EventsSendErrorID
    {
        OK,
        NoNetwork,
        NotLoggedIn,
        SendInProgress,
        ServerError,
        ServerInvalidToken,
        ServerDevicesMutualConflict,
        HttpError
    }

    public delegate void NamedNotificationCallback( string notification, object payload );
    public delegate void NotificationCallback( object payload );
}

/// <summary>
/// Notification permission states; NotDetermined comes first, so it is the default value.
/// </summary>
public enum OSNotificationPermission
{
    NotDetermined,
    Denied,
    Authorized
}

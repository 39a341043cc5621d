/// <summary>
/// Holds the name of the application-ready notification, nested under MainApplication.
/// </summary>
public static class NotificationIds
{
    public static class MainApplication
    {
        public const string ApplicationReady = "all controllers loaded";
    }
}

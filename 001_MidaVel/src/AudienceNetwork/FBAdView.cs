/*
 * Banner position and size options plus bridge callbacks. The internal variants also take an int
 * uniqueId, which ties each event to one ad instance.
 */
namespace AudienceNetwork
{
    public enum AdPosition { CUSTOM, TOP, BOTTOM }
    public enum AdSize { BANNER_HEIGHT_50, BANNER_HEIGHT_90, RECTANGLE_HEIGHT_250 }

    public delegate void FBAdViewBridgeErrorCallback(string error);
    public delegate void FBAdViewBridgeCallback();

    internal delegate void FBAdViewBridgeErrorExternalCallback(int uniqueId, string error);
    internal delegate void FBAdViewBridgeExternalCallback(int uniqueId);
}

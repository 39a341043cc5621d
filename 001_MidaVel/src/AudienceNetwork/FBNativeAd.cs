/*
 * Native ad callback types: the public ones take an error or nothing, the internal ones add
 * uniqueId.
 */
namespace AudienceNetwork
{
    public delegate void FBNativeAdBridgeErrorCallback(string error);
    public delegate void FBNativeAdBridgeCallback();

    internal delegate void FBNativeAdBridgeErrorExternalCallback(int uniqueId, string error);
    internal delegate void FBNativeAdBridgeExternalCallback(int uniqueId);
}

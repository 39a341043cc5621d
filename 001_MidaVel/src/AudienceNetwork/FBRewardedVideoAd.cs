/*
 * Rewarded video callback types: the public ones take an error or nothing, the internal ones add
 * uniqueId.
 */
namespace AudienceNetwork
{
    public delegate void FBRewardedVideoAdBridgeErrorCallback(string error);
    public delegate void FBRewardedVideoAdBridgeCallback();

    internal delegate void FBRewardedVideoAdBridgeErrorExternalCallback(int uniqueId, string error);
    internal delegate void FBRewardedVideoAdBridgeExternalCallback(int uniqueId);
}

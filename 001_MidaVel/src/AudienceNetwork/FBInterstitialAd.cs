/*
 * Interstitial callback types: the public ones take an error or nothing, the internal ones add the
 * ad's uniqueId.
 */
namespace AudienceNetwork
{
    public delegate void FBInterstitialAdBridgeErrorCallback(string error);
    public delegate void FBInterstitialAdBridgeCallback();

    internal delegate void FBInterstitialAdBridgeErrorExternalCallback(int uniqueId, string error);
    internal delegate void FBInterstitialAdBridgeExternalCallback(int uniqueId);
}

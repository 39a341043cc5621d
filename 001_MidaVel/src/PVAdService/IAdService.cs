/*
 * AdFormat lists the ad kinds. RewardedVideo (0) is the default and None is the last member, value
 * 5. IAdService checks, requests and plays ads by format and takes request and play listeners. Its
 * register methods return the service, so calls can be chained.
 */
namespace PVAdService
{
    public enum AdFormat
    {
        RewardedVideo,
        Interstitial,
        NativeAd,
        Banner,
        MelririxVideoAd,
        None
    }
 
    public interface IAdService
    {
        bool HasAd(AdFormat format);
        void PlayAd(AdFormat format);
        void RequestAd(AdFormat format);
        IAdService RegisterRequestCallback(IRequestCallback callback);
        void UnregisterRequestCallback(IRequestCallback callback);
        IAdService RegisterPlayerCallback(IPlayCallback callback);
        void UnregisterPlayerCallback(IPlayCallback callback);
    }
}

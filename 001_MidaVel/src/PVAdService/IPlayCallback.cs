/*
 * Listener for ad playback: watch started, watch completed and ad closed, each tagged with its
 * format.
 */
namespace PVAdService
{
    public interface IPlayCallback
    {
        void OnAdWatched(AdFormat format);
        void OnAdClosed(AdFormat format);
        void OnAdWatchStarted(AdFormat format);
    }
}

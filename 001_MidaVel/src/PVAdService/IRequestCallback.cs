/*
 * Listener told whether an ad of a given format is available after a request.
 */
namespace PVAdService
{
    public interface IRequestCallback
    {
        void OnAdAvailable(AdFormat format);
        void OnAdNotAvailable(AdFormat format);
    }
}

/*
 * Tracks which video URLs have been watched, can clear that record, and supplies the popup name
 * and ad service to use.
 */
using PVAdService;

public interface IMelririxAdsImplementation
{
    bool HasVideoBeenSeen(string url);
    void RegisterMelririxVideoWatched(string url);
    void ClearAllWatchedMelririxVideos();
    string GetPopupName();
    IAdService GetService();
}

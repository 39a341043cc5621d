/// <summary>
/// Popup payload holding a video URL and the callback to run when the video ends.
/// </summary>
public struct MelririxAdsPopupVO
{
    public string Url;

    public PVVideoPlayer.VideoEndedCallback OnVideoEndedCallback;
}

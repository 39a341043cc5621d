/*
 * Plays a house video (MelririxAdsPopupVO.Url) through its PVVideoPlayer. When the video ends, or the
 * close button stops it, the popup closes and the VO's callback hears whether it was watched to the
 * end.
 */
using MidaVel.PopupMediator;
using UnityEngine;

public class MelririxAdsPopup : Popup<MelririxAdsPopupVO>
{
    [SerializeField]
    private PVVideoPlayer videoPlayer;

    public override void Awake()
    {
        base.Awake();

        availableActions["close"] = o => videoPlayer.OnStopVideoClicked();
    }

    public override void Show(MelririxAdsPopupVO viewObject)
    {
        base.Show(viewObject);

        videoPlayer.Play(viewObject.Url, OnVideoEnded);
    }

    private void OnVideoEnded(bool playedToEnd)
    {
        OnCloseClick();
        if (ViewObject.OnVideoEndedCallback != null)
        {
            ViewObject.OnVideoEndedCallback(playedToEnd);
        }
    }
}

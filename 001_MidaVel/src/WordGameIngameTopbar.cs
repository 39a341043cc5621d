/*
 * Extends the in-game top bar for the word game. It shows itself whenever a level loads, and hides
 * or shows level progress along with the base progress. It also moves its canvas sorting order as
 * popups open and close.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using MidaVel.PopupMediator;
using MidaVel.Plugin.Backend;

public class WordGameIngameTopbar : IngameTopbar
{
    [SerializeField]
    private LevelProgress levelProgress;

    public override void SetProgressVisible(bool visible)
    {
        base.SetProgressVisible(visible);
        levelProgress.SetVisibility(visible);
    }
    
    protected override void OnEnable()
    {
        base.OnEnable();
        Notifications.Instance.Register("Load Level", LoadLevel);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        Notifications.Instance.Unregister("Load Level", LoadLevel);
    }

    void LoadLevel (object payload)
    {
        Show();
    }

    protected override void OpenPopup (object payload)
    {
        if(payload is OpenPopupParameters)
        {
            // Sets sorting order 0 for the first group of popups and 1000 for the level-end,
            // chapter-finished and daily spin popups; any other name leaves the order unchanged.
            switch((payload as OpenPopupParameters).PopupName)
            {
                case "MelririxAdsPopup":
                case "WebViewPopup":
                case "IAPPurchasePopup":
                case "MoreGamesPopup":
                case "InviteFriendsPopup":
                case "PreSignupPopup":
                    canvas.sortingOrder = 0;
                    break;
                case "LevelCompletedLoggedInPopup":
                case "LevelCompletedNotLoggedInPopup":
                case "ChapterFinishedPopup":
                case "DailySpinPopup":
                    canvas.sortingOrder = 1000;
                    break;
            }
        }
    }

    protected override void ClosedPopup (object payload)
    {
        if(payload is ClosePopupParameters)
        {
            // Closing undoes the opening choice for each group; ChapterFinishedPopup has no case
            // here, so the order stays at 1000 after it closes.
            switch((payload as ClosePopupParameters).PopupName)
            {
                case "LevelCompletedLoggedInPopup":
                case "LevelCompletedNotLoggedInPopup":
                case "DailySpinPopup":
                    canvas.sortingOrder = 0;
                    break;
                case "MelririxAdsPopup":
                case "WebViewPopup":
                case "IAPPurchasePopup":
                case "MoreGamesPopup":
                case "InviteFriendsPopup":
                case "PreSignupPopup":
                    canvas.sortingOrder = 1000;
                    break;
            }
        }
    }



}

/// <summary>
/// String keys used to open popups through PopupUtility.OpenPopup. Each constant's value equals its
/// identifier, so the lookup string always matches the name used in code. Several are opened by the
/// code shown here: SettingsPopup by the start screen, PausePopup by the in-game settings button,
/// and PushNotificationsPromptPopup and ReviewPopup by ConditionalEvents when a level loads at
/// progress 1 and at progress 25.
/// </summary>
public static class PopupNames
{
    public const string DialogPopup = "DialogPopup";
    public const string MessagePopup = "MessagePopup";
    public const string WebViewPopup = "WebViewPopup";
    public const string ZendeskPopup = "ZendeskPopup";
    public const string SignupPopup = "SignupPopup";
    public const string VoucherPopup = "VoucherPopup";
    public const string VoucherPopupHorizontal = "VoucherPopupHorizontal";
    public const string MelririxAdsPopup = "MelririxAdsPopup";
    public const string IAPPurchasePopup = "IAPPurchasePopup";
    public const string IAPPurchaseSuccessPopup = "IAPPurchaseSuccessPopup";
    public const string GameEndingPopup = "GameEndingPopup";
    public const string GameFinishedPopup = "GameFinishedPopup";
    public const string ChapterFinishedPopup = "ChapterFinishedPopup";
    public const string SettingsPopup = "SettingsPopup";
    public const string PreSignupPopup = "PreSignupPopup";
    public const string LevelCompletedLoggedInPopup = "LevelCompletedLoggedInPopup";
    public const string LevelCompletedNotLoggedInPopup = "LevelCompletedNotLoggedInPopup";
    public const string PausePopup = "PausePopup";
    public const string MoreGamesPopup = "MoreGamesPopup";
    public const string CreditsPopup = "CreditsPopup";
    public const string TutorialPopup = "TutorialPopup";
    public const string InviteFriendsPopup = "InviteFriendsPopup";
    public const string PushNotificationsPromptPopup = "PushNotificationsPromptPopup";
    public const string ReviewPopup = "ReviewPopup";
    public const string ReviewTextPopup = "ReviewTextPopup";
    public const string DailySpinPopup = "DailySpinPopup";
}

/*
 * Shortcuts for opening and closing popups through the PopupMediator's notifications.
 */
using MidaVel.Plugin.Backend;
using MidaVel.PopupMediator;

public static class PopupUtility
{
    public static void OpenPopup(string popupName, object viewObject = null)
    {
        // This only dispatches the notification, so a popup opens only if some listener handles
        // "OpenPopup".
        Notifications.Instance.Dispatch("OpenPopup", new OpenPopupParameters
        {
            PopupName = popupName,
            ViewObject = viewObject
        });
    }

    public static void ClosePopup(string popupName)
    {
        // The payload here is the bare name string, not a parameters object.
        Notifications.Instance.Dispatch("ClosePopup", popupName);
    }
}

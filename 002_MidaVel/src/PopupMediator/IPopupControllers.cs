/*
 * Parameter objects for opening and closing popups by name, carrying a view object or a popup,
 * plus the animation directions.
 */
namespace MidaVel.PopupMediator
{
    public class ClosePopupParameters
    {
        public string PopupName;
        public Popup Popup;
    }

    public class OpenPopupParameters
    {
        public string PopupName;
        public object ViewObject;
    }

    public enum PopupAnimationType
    {
        InFromTop,
        InFromBottom,
        OutToTop,
        OutToBottom
    }
}

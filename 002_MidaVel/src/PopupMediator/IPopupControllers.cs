namespace MidaVel.PopupMediator
{
    public struct ClosePopupParameters
    {
        public string PopupName;
        public Popup Popup;
    }

    public struct OpenPopupParameters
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

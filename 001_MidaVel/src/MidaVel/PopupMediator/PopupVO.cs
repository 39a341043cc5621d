/*
 * Payload structs passed when opening popups, plus the dialog button enum. DialogPopupVO's
 * ButtonPressed defaults to None until a button sets it. All three SignupPopupVO flags default to
 * false. ChapterFinishedPopupVO carries unsigned coins and the next level as a string.
 */
using PVBackendLogic;

namespace MidaVel.PopupMediator
{
    public struct PreSignupPopupVO
    {
      public CommonPlayer Player;
    }

    public struct ChapterFinishedPopupVO
    {
      public uint coinsEarned;
      public string nextLevel;
    }

    public struct MessagePopupVO
    {
        public string Message;
    }

    public struct SignupPopupVO
    {
        public bool startWithFacebookLogin;
        public bool registerUser;
        public bool goToTermsDirectly;
    }

    public enum DialogButtons
    {
        None,
        OK,
        Cancel
    }

    public struct DialogPopupVO
    {
        public string Message;
        public DialogButtons ButtonPressed;
    }

    public struct VoucherPopupVO
    {
       public CommonPlayer Player;
    }
}

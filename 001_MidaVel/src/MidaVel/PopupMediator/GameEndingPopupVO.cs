/*
 * End-of-game popup payloads. GameEndingPopupVO has the same fields as
 * LevelCompletedLoggedInPopupVO, and the not-logged-in variant drops the login flag.
 */
using UnityEngine.UI;

namespace MidaVel.PopupMediator
{
    public struct GameEndingPopupVO
    {
        public uint vouchersEarned;
        public bool isLoggedIn;
        public VoucherData voucherData;
        public UnityEngine.Sprite image;
    }

    public struct LevelCompletedNotLoggedInPopupVO
    {
        public uint vouchersEarned;
        public VoucherData voucherData;
        public UnityEngine.Sprite image;
    }
}

/*
 * Logged-in level-complete payload: unsigned vouchers earned (never negative), a login flag,
 * voucher data and an image.
 */
using MidaVel.PopupMediator;
using UnityEngine;

public struct LevelCompletedLoggedInPopupVO
{
    public uint vouchersEarned;
    public bool isLoggedIn;
    
    
    public VoucherData voucherData;
    public Sprite image;
}

/// <summary>
/// Payload for the purchase success popup: header, product string and message text.
/// </summary>
public struct IAPPurchaseSuccessPopupVO
{
    public string Header;
    public string pvProduct;
    public string Message;
}

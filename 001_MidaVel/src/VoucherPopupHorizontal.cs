/// <summary>
/// A separate component type with VoucherPopup's behaviour and no added members.
/// </summary>
public class VoucherPopupHorizontal : MidaVel.PopupMediator.VoucherPopup 
{}

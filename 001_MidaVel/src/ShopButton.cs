/*
 * Open raises IAPShopClicked, which IAPMediator answers by requesting the IAPPurchasePopup.
 */
using MidaVel.Plugin.Backend;

public class ShopButton : UnityEngine.MonoBehaviour
{
    public void Open()
    {
        Notifications.Instance.Dispatch("IAPShopClicked", null);
    }
}

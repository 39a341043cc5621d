/*
 * Connects the notification bus to the store plugin and the backend. The constructor subscribes
 * handlers by name. BackendInitialized fills a static product table that GetPurchaseReward and
 * ApplyPurchasedProduct both read, so it has to run before any purchase succeeds. A store success
 * payload is mapped from its store id to a ProductType and turned into a receipt. It then goes out
 * as an IAPPurchaseEvent, a success popup request and, last, a PurchaseProductSuccess notification
 * carrying the ProductType. Restore requests and shop clicks are passed on to the purchaser and to
 * the popup system.
 */
using MidaVel;
using MidaVel.GameTemplate.Logic;
using MidaVel.IAP;
using MidaVel.Plugin.Backend;
using MidaVel.PopupMediator;
using PVBackendLogic.Events;
using PVBackendLogic.Interfaces;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

public class IAPMediator
{
    public static class NotificationIds
    {
        public const string RestorePurchases = "RestorePurchases";
        public const string PurchasesRestored = "PurchasesRestored";
        /// <summary>
        /// Dispatched with a boxed ProductType payload. IAPPurchasePopup registers through this
        /// constant, so listeners depend on the constant rather than on its literal text.
        /// </summary>
        public const string PurchaseProductSuccess = "PurchaseProductSucces";
    }

    /// <summary>
    /// Static and shared by every instance. It is null until the first BackendInitialized
    /// notification and is replaced on each later one.
    /// </summary>
    static Dictionary<PVIAPProducts.ProductType, IAPProduct> productData;
    protected IIAPProductData data;

    public IAPMediator(IIAPProductData data)
    {
        Notifications.Instance.Register("BackendInitialized", BackendInitialized);
        Notifications.Instance.Register("RestorePurchases", OnRestorePurchases);
        Notifications.Instance.Register("purchaseSuccess", OnPurchaseSuccess);
        Notifications.Instance.Register("purchaseFailed", OnPurchaseFailed);
        Notifications.Instance.Register("IAPShopClicked", OnIAPShopClicked);
        this.data = data;
    }

    void BackendInitialized(System.Object payload)
    {
        productData = data.GetProductData();
    }

    public static Purchase GetPurchaseReward(PVIAPProducts.ProductType product)
    {
        if (productData == null)
        {
            Debug.LogError("product data hasnt been initialized yet");
        }

        // Throws KeyNotFoundException if the product has no entry in the table.
        return productData[product].reward;
    }

    void OnIAPShopClicked(System.Object payload)
    {
        Notifications.Instance.Dispatch("OpenPopup", new OpenPopupParameters()
        {
            PopupName = "IAPPurchasePopup"
        });
    }

    void OnRestorePurchases(System.Object payload)
    {
        // The completion callback turns the plugin's restore result into the PurchasesRestored
        // notification.
        UnityIAPPurchaser.Instance.RestorePurchases(() => OnPurchasesRestored());
    }

    void OnPurchasesRestored()
    {
        Notifications.Instance.Dispatch("PurchasesRestored", null);
    }

    void OnPurchaseFailed(System.Object payload)
    {
        MessagePopup.ShowMessagePopup("Der opstod en fejl ved køb. Prøv venligst igen");
        Debug.LogWarning("cant buy, buy failed: " + payload.ToString());
    }

    void OnPurchaseSuccess(System.Object payload)
    {
        PurchaseEventArgs purchaseEventArgs = (PurchaseEventArgs)payload;
        // TypeFromId uses Single, so a store id missing from PVIAPProducts.productIds throws here.
        PVIAPProducts.ProductType purchasedProduct = PVIAPProducts.TypeFromId(purchaseEventArgs.purchasedProduct.definition.id);
        IAPReceipt IAPReceipt = new IAPReceipt()
        {
            productId = purchaseEventArgs.purchasedProduct.definition.id,
            hasReceipt = purchaseEventArgs.purchasedProduct.hasReceipt,
            receipt = purchaseEventArgs.purchasedProduct.receipt,
        };

        ApplyPurchasedProduct(purchasedProduct, IAPReceipt);
    }

    void ApplyPurchasedProduct(PVIAPProducts.ProductType product, IAPReceipt receipt)
    {
        // The local variable hides the static field, hence the class-qualified lookup.
        IAPProduct productData = IAPMediator.productData[product];

        Notifications.Instance.DispatchGameEvent(new IAPPurchaseEvent()
        {
            inventoryId = productData.InventoryId,
            receipt = receipt,
            uniqueIAPBought = productData.UniquePlayerKey
        });

        DisplayPurchaseSuccessfulPopup(product, productData.PurchaseSuccessString);
        // Sent last, after the game event and the popup request. IAPPurchasePopup uses it to drop
        // one-time products from its list.
        Notifications.Instance.Dispatch(NotificationIds.PurchaseProductSuccess, product);
    }

    void DisplayPurchaseSuccessfulPopup(PVIAPProducts.ProductType purchasedProduct, string popupMessage)
    {
        IAPPurchaseSuccessPopupVO viewObject = new IAPPurchaseSuccessPopupVO()
        {
            Header = "Køb \n gennemført",
            Message = popupMessage,
            pvProduct = purchasedProduct.ToString()
        };

        OpenPopupParameters openParameters = new OpenPopupParameters()
        {
            PopupName = "IAPPurchaseSuccessPopup",
            ViewObject = viewObject
        };

        Notifications.Instance.Dispatch("OpenPopup", openParameters);
    }
}

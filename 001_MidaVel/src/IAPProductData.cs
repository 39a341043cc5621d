/*
 * Builds the table of in-app purchase products, keyed by product type. One call reads the
 * backend's "prices" object, then for each of seven product types creates an IAPProduct holding
 * its inventory id, the reward taken from the matching prices entry and the message shown after
 * purchase. Coin packs put their formatted coin count into that message, while the ad-removal
 * product uses a fixed text. Only the first-time offer and the ad-removal product get a per-player
 * key.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using MidaVel.IAP;
using MidaVel.GameTemplate.Logic;

public class IAPProductData : IIAPProductData
{
    /// <summary>
    /// A new dictionary is built and prices are read again on every call, so nothing here is cached
    /// between calls.
    /// </summary>
    public Dictionary<PVIAPProducts.ProductType, IAPProduct> GetProductData()
    {

        // Danish culture makes the "N0" format group thousands with a period and drop decimals, so
        // a count of 12500 appears as "12.500" in the messages below.
        System.Globalization.CultureInfo ci = new System.Globalization.CultureInfo("da-DK");
        // Every reward and coin count below comes from this object; if it or one of its tier
        // entries is null, the whole call throws before any product is returned.
        Prices prices = BackendAdapter.Instance.GetObjectData<Prices>("prices");
        return new Dictionary<PVIAPProducts.ProductType, IAPProduct>
        {
            { PVIAPProducts.ProductType.FirstTimeOffer, new IAPProduct
                {
                    InventoryId = "iap_hyperhit.inventory",
                    PurchaseSuccessString = string.Format("Du har modtaget {0} mønter", prices.iap_hyperhit.inventory.GetCount("coins").ToString("N0", ci)),
                    reward = prices.iap_hyperhit,
                    UniquePlayerKey = "iapPurchasses.firstTimeOfferBought"
                }
            },
            { PVIAPProducts.ProductType.DiamondsTier1, new IAPProduct
                {
                    InventoryId = "iap_coins_tier1.inventory",
                    PurchaseSuccessString = string.Format("Du har modtaget {0} mønter", prices.iap_coins_tier1.inventory.GetCount("coins").ToString("N0", ci)),
                    reward = prices.iap_coins_tier1,
                }
            },
            { PVIAPProducts.ProductType.DiamondsTier2, new IAPProduct
                {
                    InventoryId = "iap_coins_tier2.inventory",
                    PurchaseSuccessString = string.Format("Du har modtaget {0} mønter", prices.iap_coins_tier2.inventory.GetCount("coins").ToString("N0", ci)),
                    reward = prices.iap_coins_tier2,
                }
            },
            { PVIAPProducts.ProductType.DiamondsTier3, new IAPProduct
                {
                    InventoryId = "iap_coins_tier3.inventory",
                    PurchaseSuccessString = string.Format("Du har modtaget {0} mønter", prices.iap_coins_tier3.inventory.GetCount("coins").ToString("N0", ci)),
                    reward = prices.iap_coins_tier3,
                }
            },
            { PVIAPProducts.ProductType.DiamondsTier4, new IAPProduct
                {
                    InventoryId = "iap_coins_tier4.inventory",
                    PurchaseSuccessString = string.Format("Du har modtaget {0} mønter", prices.iap_coins_tier4.inventory.GetCount("coins").ToString("N0", ci)),
                    reward = prices.iap_coins_tier4,
                }
            },
            { PVIAPProducts.ProductType.DiamondsTier5, new IAPProduct
                {
                    InventoryId = "iap_coins_tier5.inventory",
                    PurchaseSuccessString = string.Format("Du har modtaget {0} mønter", prices.iap_coins_tier5.inventory.GetCount("coins").ToString("N0", ci)),
                    reward = prices.iap_coins_tier5,
                }
            },
            { PVIAPProducts.ProductType.RemoveAds, new IAPProduct
                {
                    InventoryId = "iap_no_ads.inventory",
                    PurchaseSuccessString = "Reklamer er blevet fjernet",
                    reward = prices.iap_no_ads,
                    UniquePlayerKey = "iapPurchasses.noAdsBought"
                }
            },
        };
    }
}

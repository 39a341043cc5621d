/*
 * Holds one Inspector-assigned sprite per purchasable product and returns the one matching a
 * ProductType. Both shop popups require this component on their GameObject and look sprites up
 * through GetSprite.
 */
using MidaVel.IAP;
using System;
using UnityEngine;

public class IAPSprites : MonoBehaviour
{
    /// <summary>
    /// An unassigned field stays null and is returned as null.
    /// </summary>
    [SerializeField] public Sprite FirstTimeoffer = default;
    [SerializeField] public Sprite DiamondsTier1Sprite = default;
    [SerializeField] public Sprite DiamondsTier2Sprite = default;
    [SerializeField] public Sprite DiamondsTier3Sprite = default;
    [SerializeField] public Sprite DiamondsTier4Sprite = default;
    [SerializeField] public Sprite DiamondsTier5Sprite = default;
    [SerializeField] public Sprite RemoveAdsSprite = default;

    public Sprite GetSprite(PVIAPProducts.ProductType product)
    {
        switch (product)
        {
            case PVIAPProducts.ProductType.FirstTimeOffer:
                return FirstTimeoffer;
            case PVIAPProducts.ProductType.DiamondsTier1:
                return DiamondsTier1Sprite;
            case PVIAPProducts.ProductType.DiamondsTier2:
                return DiamondsTier2Sprite;
            case PVIAPProducts.ProductType.DiamondsTier3:
                return DiamondsTier3Sprite;
            case PVIAPProducts.ProductType.DiamondsTier4:
                return DiamondsTier4Sprite;
            case PVIAPProducts.ProductType.DiamondsTier5:
                return DiamondsTier5Sprite;
            case PVIAPProducts.ProductType.RemoveAds:
                return RemoveAdsSprite;
            // NONE and any value outside the seven products throw, so a new ProductType needs a
            // field and a case here.
            default:
                throw new NotSupportedException("get sprite failed: this product is not supported yet");
        }
    }
}

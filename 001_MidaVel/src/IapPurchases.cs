/*
 * The player's one-time in-app purchases, set by IAPPurchaseEvent through the product's
 * UniquePlayerKey ("iapPurchasses.firstTimeOfferBought", "iapPurchasses.noAdsBought").
 */
public class IapPurchases
{
    public bool firstTimeOfferBought;
    public bool noAdsBought;
}

/*
 * The "prices" resource (Resources/prices.json): what each in-app product gives. IAPPurchaseEvent
 * reads a product's inventory by path, e.g. "iap_coins_tier1.inventory".
 */
namespace MidaVel.GameTemplate.Logic
{
    public class Prices
    {
        public Purchase iap_hyperhit;
        public Purchase iap_coins_tier1;
        public Purchase iap_coins_tier2;
        public Purchase iap_coins_tier3;
        public Purchase iap_coins_tier4;
        public Purchase iap_coins_tier5;
        public Purchase iap_no_ads;
    }
}

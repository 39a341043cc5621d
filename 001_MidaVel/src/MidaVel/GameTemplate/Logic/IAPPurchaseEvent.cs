/*
 * A paid purchase: the product's inventory from the prices (inventoryId, e.g.
 * "iap_coins_tier1.inventory") is added to the player's, a one-time product is marked bought at its
 * player key (uniqueIAPBought, e.g. "iapPurchasses.noAdsBought"), and the player counts as a buyer.
 * The no-ads product also turns the ads off.
 */
using System.Collections.Generic;
using PVBackendLogic.Events;
using PVBackendLogic.Interfaces;

namespace MidaVel.GameTemplate.Logic
{
    public class IAPPurchaseEvent : IGameEvent
    {
        private const string NoAdsKey = "iapPurchasses.noAdsBought";

        public string inventoryId;
        public IAPReceipt receipt;
        public string uniqueIAPBought;

        public IEnumerable<IPlayerEvent> Execute(IGameEventData data)
        {
            var events = new List<IPlayerEvent>();
            var inventory = data.GetResourceData("prices", inventoryId) as Inventory;
            if (inventory != null)
            {
                foreach (var item in inventory)
                    events.Add(new AddPlayerDataEvent { key = "inventory." + item.Key, amount = item.Value });
            }
            if (!string.IsNullOrEmpty(uniqueIAPBought))
                events.Add(new SetPlayerDataEvent { key = uniqueIAPBought, value = true });
            if (uniqueIAPBought == NoAdsKey)
                events.Add(new SetPlayerDataEvent { key = "hasBoughtAdFree", value = true });
            events.Add(new SetPlayerDataEvent { key = "boughtIapFirstTime", value = true });
            return events;
        }
    }
}

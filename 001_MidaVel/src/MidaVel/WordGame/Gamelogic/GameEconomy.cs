/*
 * Tracks in-level spending without touching the player's inventory: purchases go to a separate
 * change inventory, which GetCurrency subtracts from the starting counts. Prices escalate per
 * item, using how often it was bought in this economy as the tier.
 */
using System.Collections.Generic;

namespace MidaVel.WordGame.Gamelogic {
    public class GameEconomy
    {
        private Inventory inventory;
        private Inventory inventoryChanges;
        private IngamePrices prices;

        private Dictionary<string, int> itemsUsed;

        /// <summary>
        /// Both defaults are null, so an inventory and a price list must be given before any price
        /// or currency query.
        /// </summary>
        public GameEconomy(Inventory playerInventory = null, IngamePrices priceList = null)
        {
            inventory = playerInventory;
            inventoryChanges = new Inventory();
            prices = priceList;

            itemsUsed = new Dictionary<string, int>();
        }

        public float GetCurrency(string currencyID)
        {
            return inventory.GetCount(currencyID) - inventoryChanges.GetCount(currencyID);
        }

        public void ConsumeItem(string currencyID)
        {
            if (!CanAffordItem(currencyID))
            {
                // The message can read itemsUsed[currencyID] because CanAffordItem, through
                // GetPrice, has already added that key.
                throw new System.Exception(string.Format("Player cannot afford {0}. Cost: {1}. Currently has: {2}", currencyID, prices.GetPrice(currencyID, itemsUsed[currencyID]), inventory.GetCount("coins")));
            }

            // The price is taken before the use count is raised, so with prices {10,20,30} the
            // first hint costs 10, the second 20, and every later one 30.
            int coinCost = GetPrice(currencyID);
            
            inventoryChanges.UpdateInventoryItem(currencyID, 1, false);
            inventoryChanges.UpdateInventoryItem("coins", coinCost, false);

            if (itemsUsed.ContainsKey(currencyID))
            {
                itemsUsed[currencyID]++;
            }
            else
            {
                itemsUsed[currencyID] = 1;
            }
        }

        public bool CanAffordItem(string currencyID)
        {
            return GetPrice(currencyID) <= GetCurrency("coins");
        }

        /// <summary>
        /// Also adds a zero count for unseen items, so asking a price has a side effect on
        /// itemsUsed.
        /// </summary>
        public int GetPrice(string currencyID)
        {
            if (!itemsUsed.ContainsKey(currencyID))
            {
                itemsUsed[currencyID] = 0;
            }

            return prices.GetPrice(currencyID, itemsUsed[currencyID]);
        }
    }
}

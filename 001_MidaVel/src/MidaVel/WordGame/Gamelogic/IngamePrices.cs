/*
 * Price tables: IngamePrices maps an item ID to an ItemValue, whose price depends on how often the
 * item was bought; an unknown ID throws KeyNotFoundException.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MidaVel.WordGame.Gamelogic
{   
    [Serializable]
    public class IngamePrices
    {
        public readonly Dictionary<string, ItemValue> prices;

        public IngamePrices() { }

        public IngamePrices(Dictionary<string, ItemValue> priceList)
        {
            prices = priceList;
        }

        public int GetPrice(string ID, int timesBought)
        {
            return prices[ID].GetPrice(timesBought);
        }
    }

    [Serializable]
    public class ItemValue
    {
        readonly int[] pricelist;

        public ItemValue() { }

        public ItemValue(int[] pricelist)
        {
            this.pricelist = pricelist;
        }

        /// <summary>
        /// timesBought is clamped into the list, so with {10,20,30} a value of 5 gives 30 and a
        /// negative one gives 10.
        /// </summary>
        public int GetPrice(int timesBought)
        {
            return pricelist[Mathf.Clamp(timesBought, 0, pricelist.Length-1)];
        }
    }
}

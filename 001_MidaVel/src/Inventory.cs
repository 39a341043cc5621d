/*
 * Countable items by id, e.g. "coins": the player's inventory, a purchase's contents, or the
 * changes a game makes. In JSON it is an object of counts, {"coins":200}.
 */
using System.Collections.Generic;

public class Inventory : Dictionary<string, int>
{
    /// <summary>
    /// The count of the item; 0 when there is none.
    /// </summary>
    public int GetCount(string itemId)
    {
        int count;
        return TryGetValue(itemId, out count) ? count : 0;
    }

    /// <summary>
    /// Adds the amount to the item, or takes it away when remove is set.
    /// </summary>
    public void UpdateInventoryItem(string itemId, int amount, bool remove)
    {
        this[itemId] = GetCount(itemId) + (remove ? -amount : amount);
    }
}

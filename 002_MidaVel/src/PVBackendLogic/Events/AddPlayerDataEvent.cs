/*
 * Player event: adds an amount (negative to take) to a whole number of the player, e.g.
 * "inventory.coins" or "vp". A missing entry counts as 0. The server may send it back as
 * {"name":"AddPlayerDataEvent","v":n,"key":..,"amount":..}.
 */
using PVBackendLogic.Interfaces;

namespace PVBackendLogic.Events
{
    public class AddPlayerDataEvent : IPlayerEvent
    {
        public string key;
        public int amount;

        public long Time { get; set; }

        public void Execute(IPlayerEventData data)
        {
            data.SetPlayerData(key, data.GetPlayerData<int>(key, 0) + amount);
        }
    }
}

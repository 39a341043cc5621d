/*
 * Player event: sets the player's data at a key (a dotted path such as "iapPurchasses.noAdsBought").
 * The server may send it back as {"name":"SetPlayerDataEvent","v":n,"key":..,"value":..}.
 */
using PVBackendLogic.Interfaces;

namespace PVBackendLogic.Events
{
    public class SetPlayerDataEvent : IPlayerEvent
    {
        public string key;
        public object value;

        public long Time { get; set; }

        public void Execute(IPlayerEventData data)
        {
            data.SetPlayerData(key, value);
        }
    }
}

/*
 * The player's first in-app purchase (used to group ad campaigns): the player counts as a buyer.
 */
using System.Collections.Generic;
using PVBackendLogic.Interfaces;

namespace PVBackendLogic.Events
{
    public class FirstTimeIAPBoughtEvent : IGameEvent
    {
        public IEnumerable<IPlayerEvent> Execute(IGameEventData data)
        {
            return new IPlayerEvent[] { new SetPlayerDataEvent { key = "boughtIapFirstTime", value = true } };
        }
    }
}

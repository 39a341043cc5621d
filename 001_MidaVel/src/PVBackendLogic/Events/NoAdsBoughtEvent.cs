/*
 * The player bought the removal of ads (used to group ad campaigns): no more interstitials.
 */
using System.Collections.Generic;
using PVBackendLogic.Interfaces;

namespace PVBackendLogic.Events
{
    public class NoAdsBoughtEvent : IGameEvent
    {
        public IEnumerable<IPlayerEvent> Execute(IGameEventData data)
        {
            return new IPlayerEvent[] { new SetPlayerDataEvent { key = "hasBoughtAdFree", value = true } };
        }
    }
}

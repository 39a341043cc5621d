/*
 * Developer event (cheats): sets any of the player's data by key.
 */
using System.Collections.Generic;
using PVBackendLogic.Interfaces;

namespace PVBackendLogic.Events
{
    public class DebugSetPlayerDataEvent : IGameEvent
    {
        public string key;
        public object value;

        public IEnumerable<IPlayerEvent> Execute(IGameEventData data)
        {
            return new IPlayerEvent[] { new SetPlayerDataEvent { key = key, value = value } };
        }
    }
}

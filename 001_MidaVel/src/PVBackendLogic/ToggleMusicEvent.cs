/*
 * The player turns the music on or off.
 */
using System.Collections.Generic;
using PVBackendLogic.Events;
using PVBackendLogic.Interfaces;

namespace PVBackendLogic
{
    public class ToggleMusicEvent : IGameEvent
    {
        public bool isOn;

        public IEnumerable<IPlayerEvent> Execute(IGameEventData data)
        {
            // Returns a single player event that writes isOn to the player's "music" field; this
            // event holds no other state.
            return new IPlayerEvent[] { new SetPlayerDataEvent { key = "music", value = isOn } };
        }
    }
}

/*
 * The player turns the sound effects on or off.
 */
using System.Collections.Generic;
using PVBackendLogic.Events;
using PVBackendLogic.Interfaces;

namespace PVBackendLogic
{
    public class ToggleSoundEvent : IGameEvent
    {
        public bool isOn;

        public IEnumerable<IPlayerEvent> Execute(IGameEventData data)
        {
            return new IPlayerEvent[] { new SetPlayerDataEvent { key = "sound", value = isOn } };
        }
    }
}

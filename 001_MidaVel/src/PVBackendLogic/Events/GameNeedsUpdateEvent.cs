/*
 * Reports that this application version is older than the game settings require. It does not
 * change the player.
 */
using System.Collections.Generic;
using PVBackendLogic.Interfaces;

namespace PVBackendLogic.Events
{
    public class GameNeedsUpdateEvent : IGameEvent
    {
        public string CurrentVersion;
        public string RequiredVersion;

        public IEnumerable<IPlayerEvent> Execute(IGameEventData data)
        {
            return new IPlayerEvent[0];
        }
    }
}

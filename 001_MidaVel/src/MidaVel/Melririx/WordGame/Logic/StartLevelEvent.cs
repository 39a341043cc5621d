/*
 * A level starts (for the server's statistics); the player does not change.
 */
using System.Collections.Generic;
using PVBackendLogic.Interfaces;

namespace MidaVel.Melririx.WordGame.Logic
{
    public class StartLevelEvent : IGameEvent
    {
        public int index;
        public string keyword;

        public IEnumerable<IPlayerEvent> Execute(IGameEventData data)
        {
            return new IPlayerEvent[0];
        }
    }
}

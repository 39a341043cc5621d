/*
 * The seed the level order was shuffled with, kept so the order stays the same.
 */
using System.Collections.Generic;
using PVBackendLogic.Events;
using PVBackendLogic.Interfaces;

namespace MidaVel.Melririx.WordGame.Logic
{
    public class SaveLevelSeedEvent : IGameEvent
    {
        public int seed;

        public IEnumerable<IPlayerEvent> Execute(IGameEventData data)
        {
            return new IPlayerEvent[] { new SetPlayerDataEvent { key = "seed", value = seed } };
        }
    }
}

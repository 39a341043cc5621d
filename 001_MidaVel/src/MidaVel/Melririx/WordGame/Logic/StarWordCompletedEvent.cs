/*
 * The star word of a star level is found: a coin for each of its letters, and the next star level
 * is gameSettings.starLevelInterval levels on.
 */
using System.Collections.Generic;
using PVBackendLogic.Events;
using PVBackendLogic.Interfaces;

namespace MidaVel.Melririx.WordGame.Logic
{
    public class StarWordCompletedEvent : IGameEvent
    {
        public int wordLength;

        public IEnumerable<IPlayerEvent> Execute(IGameEventData data)
        {
            var settings = (GameSettings)data.GetObjectData("gameSettings");
            int progress = data.GetPlayerData<int>("progress", 0);
            return new IPlayerEvent[]
            {
                new AddPlayerDataEvent { key = "inventory.coins", amount = wordLength },
                new SetPlayerDataEvent { key = "nextStarLevel", value = progress + settings.starLevelInterval }
            };
        }
    }
}

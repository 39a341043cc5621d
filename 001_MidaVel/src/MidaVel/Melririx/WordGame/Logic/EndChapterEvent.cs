/*
 * A chapter is completed: its coins are added and the soup (background) of the next chapter is set.
 */
using System.Collections.Generic;
using PVBackendLogic.Events;
using PVBackendLogic.Interfaces;

namespace MidaVel.Melririx.WordGame.Logic
{
    public class EndChapterEvent : IGameEvent
    {
        public int newSoupValue;
        public int coinAddition;

        public IEnumerable<IPlayerEvent> Execute(IGameEventData data)
        {
            return new IPlayerEvent[]
            {
                new SetPlayerDataEvent { key = "currentSoup", value = newSoupValue },
                new AddPlayerDataEvent { key = "inventory.coins", amount = coinAddition }
            };
        }
    }
}

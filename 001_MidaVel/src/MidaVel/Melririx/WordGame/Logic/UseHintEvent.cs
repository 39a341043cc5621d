/*
 * The player bought a hint: its price is taken from the coins. The price list is the
 * gameSettings.hintCosts entry with the largest level key not above progress + 1, indexed by the
 * hints already used in the level (uses), the last price repeating.
 */
using System.Collections.Generic;
using System.Linq;
using PVBackendLogic.Events;
using PVBackendLogic.Interfaces;

namespace MidaVel.Melririx.WordGame.Logic
{
    public class UseHintEvent : IGameEvent
    {
        public int uses;

        public IEnumerable<IPlayerEvent> Execute(IGameEventData data)
        {
            var settings = (GameSettings)data.GetObjectData("gameSettings");
            int level = data.GetPlayerData<int>("progress", 0) + 1;
            int[] cost = settings.hintCosts
                .OrderBy(pair => int.Parse(pair.Key))
                .Last(pair => int.Parse(pair.Key) <= level)
                .Value;
            int price = uses < cost.Length ? cost[uses] : cost[cost.Length - 1];
            return new IPlayerEvent[] { new AddPlayerDataEvent { key = "inventory.coins", amount = -price } };
        }
    }
}

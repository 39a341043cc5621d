/*
 * A reward of coins (the daily spin's CoinReward): the coins are added to the player's.
 */
using System.Collections.Generic;
using PVBackendLogic.Events;
using PVBackendLogic.Interfaces;

public class CoinRewardEvent : IGameEvent
{
    public int coins;

    public IEnumerable<IPlayerEvent> Execute(IGameEventData data)
    {
        return new IPlayerEvent[] { new AddPlayerDataEvent { key = "inventory.coins", amount = coins } };
    }
}

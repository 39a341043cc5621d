/*
 * The player used the daily spin: the next spin is due timeBetweenSpins after now. The spin's
 * reward is its own event (CoinRewardEvent).
 */
using System.Collections.Generic;
using PVBackendLogic.Interfaces;

namespace PVBackendLogic.Events
{
    public class DailySpinEvent : IGameEvent
    {
        public IEnumerable<IPlayerEvent> Execute(IGameEventData data)
        {
            return new IPlayerEvent[] { new SetPlayerDataEvent { key = "dailySpinTimestamp", value = data.Time } };
        }
    }
}

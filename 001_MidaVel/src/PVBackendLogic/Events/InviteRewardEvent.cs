/*
 * The player invited friends when the invite reward was due: the reward's coins
 * (gameSettings.inviteRewardCoins) are added and the next reward is due timeBetweenInvites after
 * the given time.
 */
using System.Collections.Generic;
using PVBackendLogic.Interfaces;

namespace PVBackendLogic.Events
{
    public class InviteRewardEvent : IGameEvent
    {
        public long timestamp;

        public IEnumerable<IPlayerEvent> Execute(IGameEventData data)
        {
            var settings = (GameSettings)data.GetObjectData("gameSettings");
            return new IPlayerEvent[]
            {
                new SetPlayerDataEvent { key = "inviteTimestamp", value = timestamp },
                new AddPlayerDataEvent { key = "inventory.coins", amount = settings.inviteRewardCoins }
            };
        }
    }
}

/*
 * The player's Facebook id, stored on the player once they log in with Facebook.
 */
using System.Collections.Generic;
using PVBackendLogic.Interfaces;

namespace PVBackendLogic.Events
{
    public class FacebookIdEvent : IGameEvent
    {
        public string facebookId;

        public IEnumerable<IPlayerEvent> Execute(IGameEventData data)
        {
            return new IPlayerEvent[] { new SetPlayerDataEvent { key = "facebookId", value = facebookId } };
        }
    }
}

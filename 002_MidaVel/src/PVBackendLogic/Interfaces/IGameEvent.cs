/*
 * A game event: something the player did. Executing it against the game data yields the player
 * events that change the player. It is written to the event log and sent to the server with
 * LitJson, so its data lives in public fields.
 */
using System.Collections.Generic;

namespace PVBackendLogic.Interfaces
{
    public interface IGameEvent
    {
        IEnumerable<IPlayerEvent> Execute(IGameEventData data);
    }
}

/*
 * A clock-driven rule, ticked every second with the Unix time; it returns the player events due.
 */
using System.Collections.Generic;

namespace PVBackendLogic.Interfaces
{
    public interface IGameTimer
    {
        IEnumerable<IPlayerEvent> Tick(IGameEventData data, long unixTime);
    }
}

/*
 * The player watched the rewarded video on the level-complete popup: the level's vouchers are
 * added once more.
 */
using System.Collections.Generic;
using PVBackendLogic.Events;
using PVBackendLogic.Interfaces;

public class DoubleVoucherAdWatchedEvent : IGameEvent
{
    public uint vouchersEarned;

    public IEnumerable<IPlayerEvent> Execute(IGameEventData data)
    {
        return new IPlayerEvent[] { new AddPlayerDataEvent { key = "vp", amount = (int)vouchersEarned } };
    }
}

/*
 * The clock that events, timers and the sync headers share: Unix time in seconds.
 */
using System;

namespace PVBackendLogic.Events
{
    public static class BaseEvent
    {
        public static long GetTime
        {
            get { return DateTimeOffset.UtcNow.ToUnixTimeSeconds(); }
        }
    }
}

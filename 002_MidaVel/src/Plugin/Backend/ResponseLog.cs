/*
 * The steps of one sync with the game server (called, progress, end), each with its error flag and
 * message, kept as lines for support tickets and logs.
 */
using System.Collections.Generic;
using PVBackendLogic.Events;

namespace MidaVel.Plugin.Backend
{
    public class ResponseLog
    {
        public enum SyncAction
        {
            SYNC_CALLED,
            SYNC_PROGRESS,
            SYNC_END
        }

        private readonly List<string> lines = new List<string>();

        public void Append(SyncAction action, bool error, string message)
        {
            lines.Add(string.Format("{0} {1} {2} {3}", BaseEvent.GetTime, action, error ? "ERROR" : "OK", message));
        }

        public override string ToString()
        {
            return string.Join("\n", lines);
        }
    }
}

/*
 * Ships an error, an exception or a crash report to the server with the other events. It does not
 * change the player.
 */
using System.Collections.Generic;
using PVBackendLogic.Interfaces;

namespace PVBackendLogic.Events
{
    public class LogEvent : IGameEvent
    {
        public enum LogSeverity
        {
            Error,
            Warning
        }

        public string Message;
        public string ExceptionType;
        public string StackTrace;
        public string Origin;
        public string Severity;

        public IEnumerable<IPlayerEvent> Execute(IGameEventData data)
        {
            return new IPlayerEvent[0];
        }
    }
}

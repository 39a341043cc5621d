/*
 * One record of the event log and of the array posted to /app/sync:
 * {"name":<event type name>,"v":<event version>,"time":<unix seconds>,"data":{<event fields>}}.
 */
using PVBackendLogic.Interfaces;

namespace PVBackendLogic.Events
{
    public class GameEventWrapper
    {
        public string name;
        public string v;
        public long time;
        public IGameEvent data;

        public GameEventWrapper(IGameEvent evt, string eventVersion, long time)
        {
            name = evt.GetType().Name;
            v = eventVersion;
            this.time = time;
            data = evt;
        }
    }
}

/*
 * One return event from the server: its type name, its version and the player event made from it
 * (null when no player event type has that name).
 */
using PVBackendLogic.Interfaces;

namespace PVBackendLogic
{
    public class LinkedPlayerEvent
    {
        public string name;
        public uint v;
        public IPlayerEvent evt;
    }
}

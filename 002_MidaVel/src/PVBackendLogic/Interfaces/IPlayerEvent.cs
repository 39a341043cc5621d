/*
 * A change to the player. Game events and timers produce them locally; the server sends them back
 * by type name after a sync.
 */
namespace PVBackendLogic.Interfaces
{
    public interface IPlayerEvent
    {
        long Time { set; }

        void Execute(IPlayerEventData data);
    }
}

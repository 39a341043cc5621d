/*
 * The address of a return event emitted on the server: the player who receives it.
 */
namespace PVBackendLogic
{
    public class EventReceiver
    {
        public string PlayerId;
    }
}

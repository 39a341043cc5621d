/*
 * What a game event or a timer may read while it decides its player events: the player, the
 * loaded resources and the time of execution. On the server it can also address return events.
 */
namespace PVBackendLogic.Interfaces
{
    public interface IGameEventData
    {
        long Time { get; }
        bool IsServer { get; }

        object GetPlayerData(string dataKey);
        T GetPlayerData<T>(string dataKey, T defaultValue);
        object GetResourceData(string resourceKey, string dataKey);
        object GetObjectData(string key);
        void EmitReturnEvent(IGameEvent evt, string version, EventReceiver address);
    }
}

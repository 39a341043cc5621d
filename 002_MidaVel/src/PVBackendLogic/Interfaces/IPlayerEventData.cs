/*
 * What a player event may touch: the player's data, read and written by key. A key may be a dotted
 * path into nested fields, e.g. "inventory.coins".
 */
namespace PVBackendLogic.Interfaces
{
    public interface IPlayerEventData
    {
        long Time { get; }

        object GetPlayerData(string dataKey);
        T GetPlayerData<T>(string dataKey, T defaultValue);
        void SetPlayerData(string dataKey, object value);
    }
}

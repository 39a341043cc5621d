// Stands in for the game server's run of the game logic (PVBackendLogic, which the game says also runs on a
// server): the game events a sync brings are executed on the server's own copy of the user's player.
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using Newtonsoft.Json.Linq;
using PVBackendLogic;
using PVBackendLogic.Interfaces;

namespace MidaVel.Server
{
    sealed class PlayerLogic : IGameEventData, IPlayerEventData
    {
        static readonly Dictionary<string, Type> gameEvents = typeof(Player).Assembly.GetTypes()
            .Where(t => typeof(IGameEvent).IsAssignableFrom(t) && !t.IsAbstract && !t.IsInterface)
            .GroupBy(t => t.Name).ToDictionary(g => g.Key, g => g.First());

        readonly ResourceVersionFactory factory = new ResourceVersionFactory();
        readonly IDictionary<string, string> resources;
        DataStore player;

        public long Time { get; private set; }
        public bool IsServer { get { return true; } }

        PlayerLogic(IDictionary<string, string> resources) { this.resources = resources; }

        /// <summary>The player after the events (GameEventWrapper records) executed in order, as JSON.</summary>
        public static string Run(string playerJson, IDictionary<string, string> resources, IEnumerable<JToken> events)
        {
            var logic = new PlayerLogic(resources);
            logic.player = new DataStore(JsonMapper.ToObject(playerJson, logic.factory.GetPlayerResourceVersion().ResourceType));
            foreach (JToken record in events)
            {
                Type type;
                // An event whose name matches no IGameEvent class is skipped without a log line;
                // only a failing one is logged, and later events still run.
                if (!gameEvents.TryGetValue((string)record["name"] ?? "", out type))
                    continue;
                try
                {
                    logic.Time = (long?)record["time"] ?? 0;
                    var evt = (IGameEvent)JsonMapper.ToObject((record["data"] ?? new JObject()).ToString(), type);
                    foreach (IPlayerEvent playerEvent in evt.Execute(logic).ToArray())
                    {
                        playerEvent.Time = logic.Time;
                        playerEvent.Execute(logic);
                    }
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("Server: " + record["name"] + " not executed: " + e.Message);
                }
            }
            return JsonMapper.ToJson(logic.player.Data);
        }

        public object GetPlayerData(string dataKey) { return player.GetData(dataKey); }
        public T GetPlayerData<T>(string dataKey, T defaultValue) { return player.GetData(dataKey, defaultValue); }
        public void SetPlayerData(string dataKey, object value) { player.SetData(dataKey, value); }
        public object GetResourceData(string resourceKey, string dataKey) { return new DataStore(GetObjectData(resourceKey)).GetData(dataKey); }
        /// <summary>
        /// Does nothing here, so return events the logic emits are not queued in the server's
        /// ReturnEvents.
        /// </summary>
        public void EmitReturnEvent(IGameEvent evt, string version, EventReceiver address) { }

        public object GetObjectData(string key)
        {
            if (key == "player")
                return player.Data;
            string json;
            var version = factory.GetResourceVersions().FirstOrDefault(v => v.Name == key);
            return version != null && resources.TryGetValue(key, out json) ? JsonMapper.ToObject(json, version.ResourceType) : null;
        }
    }
}

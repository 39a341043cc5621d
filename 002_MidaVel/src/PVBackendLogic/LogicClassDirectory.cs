/*
 * Knows the player event types of the logic assemblies by their type name, and turns the server's
 * return events, a JSON array [{"name":<type name>,"v":<version>,<fields of the event>...}], into
 * player events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using LitJson;
using PVBackendLogic.Interfaces;

namespace PVBackendLogic
{
    public class LogicClassDirectory
    {
        /// <summary>
        /// Types are keyed by their short name, so if two types share a name, the one scanned later
        /// replaces the earlier.
        /// </summary>
        private readonly Dictionary<string, Type> playerEventTypes = new Dictionary<string, Type>();

        public LogicClassDirectory(IEnumerable<Assembly> assemblies)
        {
            // Distinct means an assembly listed twice is scanned only once.
            foreach (var assembly in assemblies.Distinct())
            {
                foreach (var type in assembly.GetTypes())
                {
                    if (typeof(IPlayerEvent).IsAssignableFrom(type) && !type.IsAbstract && !type.IsInterface)
                        playerEventTypes[type.Name] = type;
                }
            }
        }

        public IEnumerable<LinkedPlayerEvent> GetPlayerEventInstance(string json)
        {
            var items = JsonMapper.ToObject(json);
            var result = new List<LinkedPlayerEvent>();
            for (int i = 0; i < items.Count; i++)
            {
                var item = items[i];
                var linked = new LinkedPlayerEvent();
                linked.name = item.ContainsKey("name") ? (string)item["name"] : null;
                if (item.ContainsKey("v") && item["v"] != null)
                    linked.v = item["v"].IsLong ? (uint)(long)item["v"] : (uint)(int)item["v"];

                Type type;
                if (linked.name != null && playerEventTypes.TryGetValue(linked.name, out type))
                    linked.evt = (IPlayerEvent)JsonMapper.ToObject(item.ToJson(), type);
                // Entries with a missing or unknown name are still returned, with evt left null.
                result.Add(linked);
            }
            return result;
        }
    }
}

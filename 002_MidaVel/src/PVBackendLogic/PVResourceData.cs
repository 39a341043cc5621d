/*
 * A resource as the backend loads it: its name and class, and the base URL it is fetched from
 * ({url}/{Name}). The player is personal and fetched with the user's token; the others are not.
 */
using System;

namespace PVBackendLogic
{
    public class PVResourceData
    {
        public readonly string Name;
        public readonly Type ResourceType;
        public readonly string url;
        public readonly bool isPlayer;

        public PVResourceData(ResourceVersion resourceVersion, string url, bool isPlayer)
        {
            Name = resourceVersion.Name;
            ResourceType = resourceVersion.ResourceType;
            this.url = url;
            this.isPlayer = isPlayer;
        }
    }
}

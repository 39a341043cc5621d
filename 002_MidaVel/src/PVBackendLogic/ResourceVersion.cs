/*
 * Names a resource of the data model and the class its JSON maps to.
 */
using System;

namespace PVBackendLogic
{
    public class ResourceVersion
    {
        public readonly string Name;
        public readonly Type ResourceType;

        public ResourceVersion(string name, Type resourceType)
        {
            Name = name;
            ResourceType = resourceType;
        }
    }
}

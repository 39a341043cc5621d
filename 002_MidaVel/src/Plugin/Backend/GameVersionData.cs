/*
 * Captures a game's name, the application version and device details once, at construction, and
 * joins them into one descriptive string that ToString returns. It also carries the player
 * resource, the resource list and the logic assemblies it is given. The assembly defining
 * IGameEvent is always appended to those logic assemblies.
 */
using MidaVel.Plugin;
using PVBackendLogic;
using PVBackendLogic.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace MidaVel.Plugin.Backend
{
    public class GameVersionData
    {
        private readonly string GameName;
        private readonly string Version;
        public readonly string EventVersion;
        private readonly string VersionString;
        public readonly PVResourceData PlayerResource;
        public readonly IEnumerable<PVResourceData> Resources;
        public readonly IEnumerable<Assembly> LogicAssemblies;

        public GameVersionData
        (
            string gameName,
            string eventVersion,
            PVResourceData playerResource,
            IEnumerable<PVResourceData> resources,
            IEnumerable<Assembly> logicAssemblies
        )
        {
            GameName = gameName;
            Version = Application.version;
            EventVersion = eventVersion;

            string os = SystemInfo.operatingSystem;
            string memory = SystemInfo.systemMemorySize.ToString() + "Mb";
            string screen = string.Format("{0}x{1}", Screen.currentResolution.width, Screen.currentResolution.height);
            string device = SystemInfo.deviceModel;
            // With game "Demo", version "1.2" and OS "Windows 10 (10.0) 64bit", this gives
            // "Demo/1.2; Windows 10 10.0 64bit; 8192Mb; 1920x1080; PC", because every parenthesis
            // in the whole string is stripped, including any in the game name or version.
            VersionString = string.Format("{0}/{1}; {2}", GameName, Version, string.Join("; ", os, memory, screen, device)).Replace("(", string.Empty).Replace(")", string.Empty);

            PlayerResource = playerResource;
            Resources = resources;
            LogicAssemblies = logicAssemblies.Concat(new[] { typeof(IGameEvent).Assembly });
        }

        public override string ToString()
        {
            return VersionString;
        }
    }
}

/*
 * Loads the resources of the data model (player, game settings, prices): from the server
 * (GET {url}/{Name}), from the local cache (a JSON file under Application.persistentDataPath) or
 * from the defaults shipped in Resources (TextAsset {Name}). JSON is mapped to the resource's class
 * with LitJson; a resource that cannot be read counts as missing (null).
 */
using System;
using System.Collections;
using System.IO;
using MidaVel.Plugin;
using LitJson;
using UnityEngine;

namespace PVBackendLogic.Caching
{
    public static class ResourceHelper
    {
        /// <summary>
        /// Fetches the resource from the server and caches it; the callback gets null on failure.
        /// </summary>
        public static IEnumerator LoadResourceFromServerCo(PVResourceData rd, Action<object> callback)
        {
            object resource = null;
            yield return HttpHelpers.GetCo(rd.url + "/" + rd.Name, (success, rc, data) =>
            {
                if (success)
                {
                    resource = FromJson(rd, data);
                    if (resource != null)
                        SaveResourceToCache(rd, data);
                }
                else
                {
                    PVLog.Log("Resource " + rd.Name + " not loaded from the server: " + rc);
                }
            }, !rd.isPlayer);
            callback(resource);
        }

        /// <summary>
        /// The cached copy, else the shipped default.
        /// </summary>
        public static object LoadLocalResource(PVResourceData rd)
        {
            return LoadResourceFromCache(rd) ?? LoadResourceFromResources(rd);
        }

        public static object LoadResourceFromResources(PVResourceData rd)
        {
            var asset = Resources.Load<TextAsset>(rd.Name);
            return asset == null ? null : FromJson(rd, asset.text);
        }

        public static object LoadResourceFromCache(PVResourceData rd)
        {
            var path = CachePath(rd);
            return File.Exists(path) ? FromJson(rd, File.ReadAllText(path)) : null;
        }

        /// <summary>
        /// Stores JSON text as it is, any other object as its JSON.
        /// </summary>
        public static void SaveResourceToCache(PVResourceData rd, object data)
        {
            var json = data as string ?? JsonMapper.ToJson(data);
            File.WriteAllText(CachePath(rd), json);
        }

        public static void DeleteResourceFromCache(PVResourceData rd)
        {
            var path = CachePath(rd);
            if (File.Exists(path))
                File.Delete(path);
        }

        private static string CachePath(PVResourceData rd)
        {
            return Path.Combine(Application.persistentDataPath, "PVPlugin.resource." + rd.Name + ".json");
        }

        private static object FromJson(PVResourceData rd, string json)
        {
            try
            {
                return JsonMapper.ToObject(json, rd.ResourceType);
            }
            catch (Exception ex)
            {
                PVLog.LogError("Could not read resource " + rd.Name + ": " + ex.Message);
                return null;
            }
        }
    }
}

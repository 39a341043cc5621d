/*
 * The plug-in's small key-value store on the device, kept in PlayerPrefs; a bool is kept as 1 or 0.
 */
using UnityEngine;

namespace MidaVel.Plugin.Backend
{
    public static class PVStorage
    {
        public static int GetInt(string key, int defaultValue)
        {
            return PlayerPrefs.GetInt(key, defaultValue);
        }

        public static void SetInt(string key, int value)
        {
            PlayerPrefs.SetInt(key, value);
            // Saving right after each write puts the value on disk at once, so it outlasts the app
            // being killed before it quits.
            PlayerPrefs.Save();
        }

        public static string GetString(string key, string defaultValue)
        {
            return PlayerPrefs.GetString(key, defaultValue);
        }

        public static void SetString(string key, string value)
        {
            PlayerPrefs.SetString(key, value);
            PlayerPrefs.Save();
        }

        public static bool GetBool(string key, bool defaultValue)
        {
            // The default becomes 1 or 0 so a missing key gives it back, and any stored number
            // other than 1, such as 2, reads as false.
            return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) == 1;
        }

        public static void SetBool(string key, bool value)
        {
            // Going through SetInt means the value is saved at once as well.
            SetInt(key, value ? 1 : 0);
        }

        public static void DeleteKey(string key)
        {
            PlayerPrefs.DeleteKey(key);
            PlayerPrefs.Save();
        }
    }
}

/*
 * The game's use of the Facebook SDK: starts the SDK before the first scene (the identity backend
 * waits for it when the game has a Facebook app id), asks Graph "/me" for the player's Facebook id
 * and announces it as "GotFacebookData", and forgets it on logout.
 */
using Facebook.Unity;
using UnityEngine;

namespace MidaVel.Plugin.Backend
{
    public static class FBHelper
    {
        private const string GotFacebookData = "GotFacebookData";

        private static string facebookId;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        private static void Initialize()
        {
            if (!FB.IsInitialized)
                FB.Init(() => PVLog.Log("Facebook initialized: " + FB.IsInitialized));
        }

        public static void GetSelf()
        {
            if (facebookId != null)
            {
                Notifications.Instance.Dispatch(GotFacebookData, facebookId);
                return;
            }

            FB.API("/me", HttpMethod.GET, result =>
            {
                if (result == null || result.ResultDictionary == null || !result.ResultDictionary.ContainsKey("id"))
                {
                    PVLog.LogError("Facebook /me gave no id.");
                    return;
                }
                facebookId = result.ResultDictionary["id"].ToString();
                Notifications.Instance.Dispatch(GotFacebookData, facebookId);
            });
        }

        public static void ClearData()
        {
            facebookId = null;
        }
    }
}

/*
 * The player's settings kept on this device (PVStorage), not on the game server: whether the player
 * accepted push notifications (PushNotificationsPromptPopup).
 */
using MidaVel.Plugin.Backend;

namespace MidaVel.Plugin
{
    public static class PlayerUtility
    {
        public static readonly PlayerSettings Settings = new PlayerSettings();

        public class PlayerSettings
        {
            public bool PushNotifications
            {
                get { return PVStorage.GetBool("PVPlugin.PushNotifications", false); }
                set { PVStorage.SetBool("PVPlugin.PushNotifications", value); }
            }
        }
    }
}

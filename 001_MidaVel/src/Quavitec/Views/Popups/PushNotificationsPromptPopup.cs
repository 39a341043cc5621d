/*
 * Asks the player about push notifications. Accept or decline stores the choice in the player
 * settings, dispatches a matching notification and closes the popup. Close only closes it and
 * leaves the setting unchanged.
 */
using MidaVel.Plugin;
using MidaVel.Plugin.Backend;
using MidaVel.PopupMediator;
using UnityEngine;

namespace Quavitec.Views.Popups
{
    public class PushNotificationsPromptPopup : Popup
    {
        /// <summary>
        /// These fields start as null and must be assigned in the inspector, because Awake reads
        /// their uiAction keys.
        /// </summary>
        [SerializeField]
        private PopupButton acceptNotificationsButton = null;
        [SerializeField]
        private PopupButton declineNotificationsButton = null;
        [SerializeField]
        private PopupButton closeButton = null;
        
        
        public override void Awake()
        {
            base.Awake();
        
            availableActions[acceptNotificationsButton.uiAction] = o => { OnAcceptClicked(); };
            availableActions[declineNotificationsButton.uiAction] = o => { OnDeclineClicked(); };
            availableActions[closeButton.uiAction] = o => { OnCloseClick(); };
        }

        private void OnAcceptClicked()
        {
            PlayerUtility.Settings.PushNotifications = true;
            Notifications.Instance.Dispatch("PushNotificationsAccepted");
            OnCloseClick();
        }
        
        private void OnDeclineClicked()
        {
            PlayerUtility.Settings.PushNotifications = false;
            Notifications.Instance.Dispatch("PushNotificationsDeclined");
            OnCloseClick();
        }

    }
}

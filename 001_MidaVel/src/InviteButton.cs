/*
 * Opens the invite-friends popup when the attached button is clicked, by dispatching an OpenPopup
 * notification. The listener is attached only while the component is enabled, so repeated enables
 * never register it twice.
 */
using MidaVel.Plugin.Backend;
using MidaVel.PopupMediator;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class InviteButton : MonoBehaviour
{
    #region Private Vars.
    private Button button;
    #endregion

    #region Lifecycle Methods.
    private void Awake ()
    {
        button = GetComponent<Button>();
    }
    private void OnEnable ()
    {
        button.onClick.AddListener(OnButtonClick);
    }
    private void OnDisable ()
    {
        button.onClick.RemoveListener(OnButtonClick);
    }
    #endregion

    private void OnButtonClick()
    {
        Notifications.Instance.Dispatch("OpenPopup", new OpenPopupParameters { PopupName = "InviteFriendsPopup" });
    }
}

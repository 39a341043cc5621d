/*
 * Opens the more-games popup when the attached button is clicked, by dispatching an OpenPopup
 * notification. The click listener is added on enable and removed on disable, so a disabled button
 * never reacts and re-enabling does not stack listeners.
 */
using UnityEngine;
using UnityEngine.UI;

using MidaVel.Plugin.Backend;
using MidaVel.PopupMediator;

[RequireComponent(typeof(Button))]
public class CrossPromoButton : MonoBehaviour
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
        Notifications.Instance.Dispatch("OpenPopup", new OpenPopupParameters { PopupName = "MoreGamesPopup" });
    }
}

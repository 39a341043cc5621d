/*
 * Shows one text message. The static ShowMessagePopup plays an alert and requests a "MessagePopup"
 * through an "OpenPopup" notification, so callers need no reference to the popup.
 */
using MidaVel.Plugin.Backend;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MidaVel.PopupMediator
{
  public class MessagePopup : Popup<MessagePopupVO>
  {

    [SerializeField]
    TMP_Text message;

    public override void Show(MessagePopupVO viewObject)
    {
      base.Show(viewObject);

      message.text = viewObject.Message;
    }

    public static void ShowMessagePopup (string message)
    {
      SoundManager.Instance.PlaySound("Alert");
      Notifications.Instance.Dispatch(
        "OpenPopup",
        new OpenPopupParameters() {
          PopupName = "MessagePopup",
          ViewObject = new MessagePopupVO() {
            Message = message
          }
        }
      );
    }
  }
}

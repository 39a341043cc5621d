/*
 * Shows a message and records which button closed it. Each click handler sets ButtonPressed on the
 * view object and then closes through the base popup.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MidaVel.PopupMediator
{
  public class DialogPopup : Popup<DialogPopupVO>
  {
    [SerializeField]
    TMP_Text message;

    public override void Show(DialogPopupVO viewObject)
    {
      base.Show(viewObject);

      message.text = viewObject.Message;
    }

    public void OKClicked()
    {
      // The read, modify and write-back sequence keeps the change whether DialogPopupVO is a value
      // type or a reference type.
      DialogPopupVO vo = this.ViewObject;
      vo.ButtonPressed = DialogButtons.OK;
      this.ViewObject = vo;
      base.OnCloseClick();
    }

    public void CancelClicked()
    {
      DialogPopupVO vo = this.ViewObject;
      vo.ButtonPressed = DialogButtons.Cancel;
      this.ViewObject = vo;
      base.OnCloseClick();
    }
  }
}

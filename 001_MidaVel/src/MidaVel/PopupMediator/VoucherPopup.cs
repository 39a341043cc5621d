/*
 * Shows the player's voucher points. Show clears the text, animates it toward the player's vp and
 * then triggers Bounce. Awake maps the account and vouchers buttons to OpenPopup requests for
 * WebViewPopup, using URLs built by WebViewPopupVO. It maps the link button to opening the
 * inspector-set melririxLink outside the app, and maps close only when that button is assigned.
 */
using MidaVel.Plugin.Backend;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MidaVel.PopupMediator
{
  public class VoucherPopup : Popup<VoucherPopupVO>
  {
    [SerializeField]
    private PopupButton accountButton;
    [SerializeField]
    private PopupButton vouchersButton;
    [SerializeField]
    private PopupButton closeButton;
    [SerializeField]
    private PopupButton melririxLinkButton;
    [SerializeField]
    private TextAnimation textAnimation;
    [SerializeField]
    private string melririxLink;
    [SerializeField] private Animator Bounce;
    [SerializeField]
    TextMeshProUGUI uGUI;

    readonly int BOUNCE_TRIGGER = Animator.StringToHash("Bounce");

    public override void Show(VoucherPopupVO viewObject)
    {
      base.Show(viewObject);

      // The text is cleared first so that a value from an earlier Show does not flash before the
      // animation starts.
      uGUI.text = string.Empty;
      // The player's vp is passed as the target and 0 as the start, in the same order
      // GameEndingPopup uses. Bounce fires only in the completion callback.
      textAnimation.PlayAnimationFixedTime(3f, uGUI, viewObject.Player.vp, 0, null, 0, 0, () => {
        Bounce.SetTrigger("Bounce");
      });

    }

    public override void Awake()
    {
      base.Awake();

      availableActions[accountButton.uiAction] = (o) => {
        Notifications.Instance.Dispatch("OpenPopup", new OpenPopupParameters(){
          PopupName = "WebViewPopup",
          ViewObject = new WebViewPopupVO(){
            Url = WebViewPopupVO.MyAccountUrl()
          }
        });
      };

      availableActions[vouchersButton.uiAction] = (o) => {
        Notifications.Instance.Dispatch("OpenPopup", new OpenPopupParameters(){
          PopupName = "WebViewPopup",
          ViewObject = new WebViewPopupVO(){
            Url = WebViewPopupVO.VoucherShopUrl()
          }
        });
      };

      availableActions[melririxLinkButton.uiAction] = (o) => {
        // Opens the link through the system rather than in a WebViewPopup.
        Application.OpenURL(melririxLink);
      };
      
      if (closeButton != null) {
        availableActions[closeButton.uiAction] = Close;
      }

    }

    void Close(object payload)
    {
      OnCloseClick();
    }
  }
}

/*
 * Prompt offering login or profile creation. Both buttons open SignupPopup, with registerUser set
 * to false or true. The popup closes itself when a "ClosedPopup" notification names SignupPopup.
 * The listener is registered in OnEnable and removed in OnDisable, so it only reacts while active.
 */
using UnityEngine;
using UnityEngine.UI;
using MidaVel.Plugin.Backend;

namespace MidaVel.PopupMediator
{
  public class PreSignupPopup : Popup<PreSignupPopupVO>
  {

    [SerializeField]
    private PopupButton loginButton;
    [SerializeField]
    private PopupButton createProfileButton;
    [SerializeField]
    private PopupButton closeButton;

    public override void Show(PreSignupPopupVO viewObject)
    {
      base.Show(viewObject);

      //increase canvas sortingoreder
      var canvas = GetComponent<Canvas>();
      // The order is raised from its current value on every Show, so it accumulates. For example,
      // 0 becomes 10 on the first Show and 20 on the second.
      canvas.sortingOrder += 10;

    }

    public override void Awake()
    {
      base.Awake();

      availableActions[loginButton.uiAction] = (o) => {
         // Initialize signup wizard at custom location
         PopupUtility.OpenPopup("SignupPopup", new SignupPopupVO(){
             registerUser = false,
             startWithFacebookLogin = false
         });
      };
      availableActions[createProfileButton.uiAction] = (o) => {
         // Initialize signup wizard at custom location
         PopupUtility.OpenPopup("SignupPopup", new SignupPopupVO(){
             registerUser = true,
             startWithFacebookLogin = false
         });
      };
      
      // The close button is optional. Without it, no close action is registered and the popup
      // closes only through OnPopupClosed.
      if (closeButton != null) {
        availableActions[closeButton.uiAction] = Close;
      }

    }

    void Close(object payload)
    {
      OnCloseClick();
    }

    void OnEnable()
    {
      Notifications.Instance.Register("ClosedPopup", OnPopupClosed);
    }

    void OnDisable()
    {
      Notifications.Instance.Unregister("ClosedPopup", OnPopupClosed);
    }

    void OnPopupClosed(object payload)
    {
      // The payload must be ClosePopupParameters. Any other type throws here.
      ClosePopupParameters closeParameters = (ClosePopupParameters)payload;
      if (closeParameters.PopupName == "SignupPopup") {
        this.OnCloseClick();
      }
    }
  }
}

using UnityEngine;
using MidaVel.Plugin.SignupWizard;
using MidaVel.Plugin.Backend;
using MidaVel.Interface;

namespace MidaVel.PopupMediator
{
  public class SignupPopup : Popup<SignupPopupVO>
  {

    private UI_SignupWizard wizard;

    public override void Show(SignupPopupVO viewObject)
    {
      
      base.Show(viewObject);

      //increase canvas sortingoreder
      var canvas = GetComponent<Canvas>();
      canvas.sortingOrder += 15;

      if (!wizard) {
        wizard = GetComponent<UI_SignupWizard>();
      }

      if (ViewObject.goToTermsDirectly) {
        wizard.UpdateTermsAlone();
      } else {
        wizard.ResetInit(viewObject.startWithFacebookLogin, viewObject.registerUser);
      }
      
      //listen to closepopup 
      Notifications.Instance.Register("SignupWizardClosed", OnSignupWizardClosed);
    }

    protected override void OnShowComplete() 
    {
      base.OnShowComplete();
    }

    void OnSignupWizardClosed(object payload)
    {
      //Deregister the signupwizard popup, as its now closed
      Notifications.Instance.Unregister("SignupWizardClosed", OnSignupWizardClosed);

      //Unpack required values
      AuthenticationMethod authenticationMethod = (AuthenticationMethod)payload;

      // handle if user logged out
      if (authenticationMethod == AuthenticationMethod.LoginAborted) {
        BackendAdapter.Instance.LogOut((b) => {
          // When logout is completed, logout loop is finished, notify about logged out
          Notifications.Instance.Dispatch("LoginStatusChanged", false);
        });
      } else {
        //Notify loginstatus has changed
        Notifications.Instance.Dispatch("LoginStatusChanged", true);
      }



    }
  }
}

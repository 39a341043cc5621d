/*
 * Starts a Facebook connection through the signup controller, either on a button press or as soon
 * as the step opens when startLoginAutomatically is set. Each attempt hides both message texts and
 * locks submit. ShowError picks a message by whether the failure was a missing email permission.
 * It then brings both buttons back, including after an automatic start had hidden them.
 */
using MidaVel.Plugin;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MidaVel.Plugin.SignupWizard
{
    public class UI_SignupWizard_Facebook : UI_SignupWizardStep
    {
        [SerializeField] private Button           submitButton            = default;
        [SerializeField] private GameObject       submitButtonDisabled    = default;
        [SerializeField] private Button           skipButton;
        [SerializeField] private TextMeshProUGUI  permissionReminder      = default;
        [SerializeField] private TextMeshProUGUI  errorLoggingIn   = default;
        [SerializeField] private bool startLoginAutomatically = default;

        private void Awake()
        {
            submitButton.onClick.AddListener(ButtonClicked);
            if (skipButton)
            {
                skipButton.onClick.AddListener(OnSkipButtonClick);
            }
        }

        public override void OnOpened()
        {
            if (skipButton)
            {
                skipButton.interactable = true;
            }
            submitButton.interactable = true;

            // This class never shows the disabled placeholder again, so it stays hidden after the
            // first open.
            submitButtonDisabled.gameObject.SetActive(false);
            if (this.startLoginAutomatically)
            {
                // In automatic mode the connect call is made before the buttons are hidden, and
                // only ShowError makes them visible again.
                ButtonClicked();
                submitButton.gameObject.SetActive(false);
                if (skipButton)
                {
                    skipButton.gameObject.SetActive(false);
                }
            }
        }
        
        private void ButtonClicked()
        {
            // Messages from an earlier attempt are cleared so they don't stay next to a new
            // result.
            permissionReminder.gameObject.SetActive(false);
            errorLoggingIn.gameObject.SetActive(false);
            controller.ConnectwithFacebook();
            submitButton.interactable = false;
        }

        public override void ShowError(SignupController.ErrorCode errorCode)
        {
            if (errorCode == SignupController.ErrorCode.NoEmailPermissionFromFacebook)
            {
                permissionReminder.gameObject.SetActive(true);
            }
            else
            {
                errorLoggingIn.gameObject.SetActive(true);
                Debug.Log(errorCode);
            }
            submitButton.interactable = true;
            submitButton.gameObject.SetActive(true);
            if (skipButton)
            {
                skipButton.gameObject.SetActive(true);
            }
        }

        private void OnSkipButtonClick()
        {
            controller.SkipValidation();
            if (skipButton)
            {
                // Only skip is locked here; submit stays usable.
                skipButton.interactable = false;
            } 
        }
    }
}

/*
 * Takes a password for the account and sends it to the controller, with routes to the
 * forgot-password step and back to the start. A six-character minimum decides whether the live
 * submit button or the SubmitDisable placeholder shows, checked again on every edit. Controller
 * errors show the wrong-password or duplicate-user message and unlock the buttons, and OnOpened
 * clears those messages. Apart from the input field and the submit button, the referenced UI
 * objects are null-checked before use.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MidaVel.Plugin.SignupWizard
{
    public class UI_SignupWizard_Password : UI_SignupWizardStep
    {
        [SerializeField] private InputField passwordInput   = default;
        [SerializeField] private Button     submitButton    = default;
        [SerializeField] private Button     forgotPassButton = default;
        [SerializeField] private Button     backButton      = default;
        [SerializeField] private GameObject duplicateUser   = default;
        [SerializeField] private GameObject passwordTooShort = default;
        [SerializeField] private GameObject wrongPassword   = default;
        [SerializeField] private GameObject SubmitDisable   = default;
        
        private void Awake()
        {
            submitButton.onClick.AddListener(OnSubmitClick);
            passwordInput.onValueChanged.AddListener(OnPasswordChanged);
            if (forgotPassButton)
            {
                forgotPassButton.onClick.AddListener(OnForgotPassClick);
            }
            if (backButton)
            {
                backButton.onClick.AddListener(OnBackClick);
            }
        }

        private void Start()
        {
            // Submit starts hidden and appears once isFormValid sees six or more characters.
            submitButton.gameObject.SetActive(false);
            if (SubmitDisable)
            {
                SubmitDisable.SetActive(true);
            }
        }

        private void OnSubmitClick()
        {
            
            // isFormValid also refreshes which submit object is shown, so a click updates the
            // layout even when the password is rejected.
            if (isFormValid())
            {
                if (passwordTooShort && passwordInput.text.Length < 6)
                {
                    passwordTooShort.SetActive(true);
                    return;
                }
                // Old error messages are hidden before the new attempt, so only the controller's
                // next answer will be shown.
                if (wrongPassword)
                {
                    wrongPassword.SetActive(false);
                }
                if (duplicateUser)
                {
                    duplicateUser.SetActive(false);
                }
                
                controller.SetPassword(passwordInput.text);
                submitButton.gameObject.SetActive(false);
                if (SubmitDisable)
                {
                    SubmitDisable.gameObject.SetActive(true);
                }
                submitButton.interactable = false;
                if (forgotPassButton)
                {
                    forgotPassButton.interactable = false;
                }

            }
            submitButton.interactable = true;
        }

        private bool isFormValid()
        {
            bool isValid;
            // IsNullOrEmpty is tested first so an empty field never reaches the length test; for
            // example "abc12" has 5 characters and is rejected, while "abc123" has 6 and passes.
            if (string.IsNullOrEmpty(passwordInput.text) || passwordInput.text.Length < 6)
            {
                isValid = false;
                submitButton.gameObject.SetActive(false);
                if (SubmitDisable)
                {
                    SubmitDisable.SetActive(true);
                }
            }
            
            else
            {
                isValid = true;
                submitButton.gameObject.SetActive(true);
                if (SubmitDisable)
                {
                    SubmitDisable.SetActive(false);
                }
            }
            return isValid;
        }

        private void OnPasswordChanged(string value)
        {
            // Editing hides the wrong-password message, since it referred to the earlier text.
            if (wrongPassword)
            {
                wrongPassword.SetActive(false);
            }
            isFormValid();
        }

        private void OnForgotPassClick()
        {
            controller.ForgotPassword();
            if (forgotPassButton)
            {
                forgotPassButton.interactable = false;
            }
            submitButton.interactable = false;
        }
        
        private void OnBackClick()
        {
            // Begin(false, false) is also what the recovery-code panel's cancel calls; both
            // buttons are locked while the controller switches steps.
            controller.Begin(false, false);
            if (forgotPassButton)
            {
                forgotPassButton.interactable = false;
            }
            submitButton.interactable = false;
        }
        
        public override void OnOpened()
        {
            if (forgotPassButton)
            {
                forgotPassButton.interactable = true;
            }
            
            // Messages left from an earlier visit are cleared on open; passwordTooShort is not
            // reset here.
            if (duplicateUser)
            {
                duplicateUser.SetActive(false);
            }
            
            if (wrongPassword)
            {
                wrongPassword.SetActive(false);
            }
            submitButton.interactable = true;
        }

        public override void ShowError(SignupController.ErrorCode errorCode)
        {
            // Only WrongPassword and DuplicateUser show a message here; any other code just
            // unlocks the buttons.
            if (errorCode == SignupController.ErrorCode.WrongPassword)
            {
                if (wrongPassword)
                {
                    wrongPassword.SetActive(true);
                }
                if (passwordTooShort)
                {
                    passwordTooShort.SetActive(false);
                    wrongPassword.SetActive(true);
                }
            }
            
            if (errorCode == SignupController.ErrorCode.DuplicateUser)
            {
                if (duplicateUser)
                {
                    duplicateUser.SetActive(true);
                }
            }
            if (forgotPassButton)
            {
                forgotPassButton.interactable = true;
            }

            submitButton.interactable = true;
        }
    }
}

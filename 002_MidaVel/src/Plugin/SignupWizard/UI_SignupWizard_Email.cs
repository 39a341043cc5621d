/*
 * Lets the user type an email address and hand it to the signup controller, or skip validation
 * instead. Every edit runs the regex check again. The check swaps between the live submit button
 * and a disabled placeholder, and shows the invalid-email hint once something has been typed.
 * Submit and skip lock the buttons, and the controller's later OnOpened or ShowError call unlocks
 * them.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace MidaVel.Plugin.SignupWizard
{
    public class UI_SignupWizard_Email : UI_SignupWizardStep
    {
        [SerializeField] private GameObject enterValidEmail;
        [SerializeField] private InputField emailInput                = default;
        [SerializeField] private Button     submitButton              = default;
        [SerializeField] private GameObject submitDisabled            = default;
        [SerializeField] private Button     skipButton                = default;

        private void Awake()
        {
            // Runs before any listener is added, so the very first frame already shows the right
            // submit or placeholder state for whatever text the field holds.
            UpdateButtonState();
            submitButton.onClick.AddListener(OnSubmitButtonClick);
            if (skipButton)
            {
                skipButton.onClick.AddListener(OnSkipButtonClick);
            }
            // The new text is ignored here because UpdateButtonState reads emailInput.text itself.
            emailInput.onValueChanged.AddListener(_ => {
                UpdateButtonState();
            });
        }

        private void OnEnable()
        {
            UpdateButtonState();
        }

        private void UpdateButtonState()
        {
            // IsFormValid also toggles the error hint, so this one call updates the hint, the
            // submit button and the placeholder.
            var     isValid = IsFormValid();
            submitButton.gameObject.SetActive(isValid);
            if (submitDisabled)
            {
                submitDisabled.SetActive(!isValid);
            }
            if (skipButton)
            {
                // Both buttons are made interactable on every edit, so typing after a submit
                // unlocks them before the controller has answered.
                skipButton.interactable = true;
            }
            submitButton.interactable = true;
        }

        private bool IsEmail(string email)
        {
            return Regex.IsMatch(email, @"^(?("")("".+?(?<!\\)""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))" +
                                 @"(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9][\-a-z0-9]{0,22}[a-z0-9]))$", RegexOptions.IgnoreCase);
        }
        
        private bool IsFormValid()
        {
            var isValid = (IsEmail(emailInput.text));
            // Empty text is invalid, but it counts as not yet attempted, so the hint stays hidden
            // until the first character is typed.
            var showEmailError = !(emailInput.text == string.Empty);
            
            
            enterValidEmail.SetActive(showEmailError && !isValid);
            return isValid;
        }

        private void OnSubmitButtonClick()
        {
            // Validity is checked again at click time, and an invalid address does nothing and
            // leaves the buttons as they are.
            if (IsFormValid())
            {
                controller.SigninOrCreateUser(emailInput.text);
                // After the address is passed on, the placeholder replaces submit and both buttons
                // stay locked until OnOpened or ShowError re-enables them.
                submitButton.gameObject.SetActive(false);
                if (submitDisabled)
                {
                    submitDisabled.SetActive(true);
                }
                if (skipButton)
                {
                    skipButton.interactable = false;
                }
                submitButton.interactable = false;
            }
        }

        public override void OnOpened()
        {
            if (skipButton)
            {
                skipButton.interactable = true;
            }
            submitButton.interactable = true;
        }

        private void OnSkipButtonClick()
        {
            controller.SkipValidation();
            if (skipButton)
            {
                skipButton.interactable = false;
            }
            submitButton.interactable = false;
        }

        public override void ShowError(SignupController.ErrorCode errorCode)
        {
            Debug.Log(errorCode);
            if (skipButton)
            {
                skipButton.interactable = true;
            }
            submitButton.interactable = true;
        }
    }
}

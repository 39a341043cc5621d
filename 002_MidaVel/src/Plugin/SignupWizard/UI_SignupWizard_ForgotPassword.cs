/*
 * Collects the email for a password reset, prefilled from stored signup data. It passes the
 * address to the controller, or returns to the password step. Listeners are added in OnEnable and
 * removed in OnDisable, so they exist only while the panel is active and don't pile up over
 * repeated show and hide cycles. Each edit checks the address with the same regex as the email
 * step, and submit is enabled only when it matches.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace MidaVel.Plugin.SignupWizard
{
    public class UI_SignupWizard_ForgotPassword : UI_SignupWizardStep
    {
        [SerializeField] private InputField emailInput      = default;
        [SerializeField] private Button     submitButtonFirst              = default;
        [SerializeField] private Button     cancelButtonFirst              = default;
        [SerializeField] private GameObject emailValidationText = default;

        private void OnEnable()
        {
            submitButtonFirst.onClick.AddListener(SubmitEmail);
            cancelButtonFirst.onClick.AddListener(gotoPasswordPanel);

            emailInput.onValueChanged.AddListener(OnEmailChanged);
            // The listener is added just above, so a changed value set here goes through
            // OnEmailChanged and is validated at once; with no stored value the field is set to
            // empty.
            emailInput.text = Backend.PVStorage.GetString("PVSignup.email", string.Empty);
        }

        private void OnDisable()
        {
            submitButtonFirst.onClick.RemoveListener(SubmitEmail);
            cancelButtonFirst.onClick.RemoveListener(gotoPasswordPanel);
            emailInput.onValueChanged.RemoveListener(OnEmailChanged);
        }

        private void SubmitEmail()
        {
            controller.SubmitEmailForgottenPassword(emailInput.text);
            // Submit stays locked until OnOpened or ShowError re-enables it.
            submitButtonFirst.interactable = false;
        }

        private void gotoPasswordPanel()
        {
            controller.BackToPasswordPanel();
            cancelButtonFirst.interactable = false;
        }
        
        private void OnEmailChanged(string _)
        {
            CheckButtonState();
        }

        private void CheckButtonState()
        {
            submitButtonFirst.interactable = IsFormValid();
        }
        
        private bool IsEmail(string email)
        {
            return Regex.IsMatch(email, @"^(?("")("".+?(?<!\\)""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))" +
                                 @"(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9][\-a-z0-9]{0,22}[a-z0-9]))$", RegexOptions.IgnoreCase);
        }
        
        private bool IsFormValid()
        {
            var isValid          = (IsEmail(emailInput.text));
            var showEmailError = !(emailInput.text == string.Empty);
            // The hint appears only for non-empty text that fails the regex, so an empty field
            // shows no error even though submit is disabled.
            emailValidationText.SetActive(showEmailError && !isValid); 
            return isValid;
        }

        public override void OnOpened()
        {
            submitButtonFirst.interactable = true;
            cancelButtonFirst.interactable = true; 
        }
        
        public override void ShowError(SignupController.ErrorCode errorCode)
        {
            Debug.Log(errorCode);
            // Every error code shows the validation text, whatever the code is.
            emailValidationText.SetActive(true);
            submitButtonFirst.interactable = true;
        }
    }
}

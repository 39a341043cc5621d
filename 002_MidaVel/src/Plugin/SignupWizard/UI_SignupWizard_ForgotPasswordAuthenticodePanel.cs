/*
 * Takes the recovery code for a password reset and passes it to the controller. The instruction
 * text is a format template read once in Awake. Each time the panel is enabled or opened, the
 * template is filled with controller.email. Submit appears only while the code field is non-empty.
 * Submitting or an error swaps it back for the disabled placeholder, and cancel calls the
 * controller's Begin.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MidaVel.Plugin.SignupWizard
{
    public class UI_SignupWizard_ForgotPasswordAuthenticodePanel : UI_SignupWizardStep
    {
        [SerializeField] private InputField codeInput = default;
        [SerializeField] private Button submitButton              = default;
        [SerializeField] private GameObject submitButtonDisabled  = default;
        [SerializeField] private Button cancelButton              = default;
        [SerializeField] private GameObject invalidCode = default;
        [SerializeField] private TextMeshProUGUI          text = default;
        private string textTemplate;
        
        private void Awake()
        {
            if (text != null)
            {
                // The template is saved before any formatting, so later Format calls always start
                // from the raw template and never from text that was already filled.
                textTemplate = text.text;
            }
            submitButton.onClick.AddListener(OnSubmitClick);
            cancelButton.onClick.AddListener(OnCancelClick);
            codeInput.onValueChanged.AddListener(OnCodeChanged);
        }

        private void OnEnable()
        {
            // Each enable starts with an empty code, no error and the disabled placeholder,
            // whatever was left from the previous visit.
            codeInput.text = string.Empty;
            invalidCode.SetActive(false);
            submitButton.gameObject.SetActive(false);
            submitButtonDisabled.gameObject.SetActive(true);
            // The null check covers an enable that happens before the controller is set; OnOpened
            // formats the text again without that check.
            if (text != null && controller != null)
            {
                text.text = string.Format(textTemplate, controller.email);
            }
        }

        public override void OnOpened()
        {
            if (text != null)
            {
                text.text = string.Format(textTemplate, controller.email);
            }
        }

        private void OnCodeChanged(string value)
        {
            // Any non-empty value counts; the length and format of the code are not checked here.
            if (!string.IsNullOrEmpty(value))
            {
                invalidCode.SetActive(false);
                submitButton.gameObject.SetActive(true);
                submitButtonDisabled.gameObject.SetActive(false);
            }
            else
            {
                submitButton.gameObject.SetActive(false);
                submitButtonDisabled.gameObject.SetActive(true);
            }
        }

        private void OnSubmitClick()
        {
            controller.SetRecoverAuthenticationCode(codeInput.text);
            submitButton.gameObject.SetActive(false);
            submitButtonDisabled.gameObject.SetActive(true);
        }

        private void OnCancelClick()
        {
            controller.Begin(false, false);
        }

        public override void ShowError(SignupController.ErrorCode errorCode)
        {
            invalidCode.SetActive(true);
            // Clearing the input means the user must type the code again before submit reappears.
            codeInput.text = string.Empty;
            submitButton.gameObject.SetActive(false);
            submitButtonDisabled.gameObject.SetActive(true);
        }
    }
}

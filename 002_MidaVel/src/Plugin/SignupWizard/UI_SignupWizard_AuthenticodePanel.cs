/*
 * Step panel where a recovery code is entered. Submitting swaps the live submit button for its
 * disabled-looking object and locks all three buttons. Either back button restarts the controller
 * with Begin. OnOpened re-enables the buttons, and ShowError clears the input, shows the
 * invalid-code marker and restores the submit button.
 */
using MidaVel.Plugin.Backend;
using UnityEngine;
using UnityEngine.UI;
using static MidaVel.Plugin.SignupWizard.SignupController;

namespace MidaVel.Plugin.SignupWizard
{
    public class UI_SignupWizard_AuthenticodePanel : UI_SignupWizardStep
    {
        [SerializeField]
        private InputField codeInput;

        [SerializeField]
        private Button submitButton;

        [SerializeField]
        private GameObject submitButtonDisabled;

        [SerializeField]
        private Button wrongMailButton;

        [SerializeField]
        private Button backButton;

        [SerializeField]
        private GameObject invalidCode;

        private void Awake()
        {
            submitButton.onClick.AddListener(OnSubmitClick);
            wrongMailButton.onClick.AddListener(OnBackClick);
            backButton.onClick.AddListener(OnBackClick);

            codeInput.onValueChanged.AddListener(OnCodeChanged);
        }

        /// <summary>
        /// Runs after each click so the panel takes no further clicks until OnOpened or ShowError
        /// enables the buttons again.
        /// </summary>
        void DisableButtons()
        {
            submitButton.interactable = false;
            wrongMailButton.interactable = false;
            backButton.interactable = false;
        }

        /// <summary>
        /// Runs each time the panel is activated, including when OpenPanel reopens it, so an
        /// earlier code never carries over.
        /// </summary>
        void OnEnable()
        {
            codeInput.text = string.Empty;
            submitButton.gameObject.SetActive(true);
            submitButtonDisabled.gameObject.SetActive(false);
        }

        public override void OnOpened()
        {
            submitButton.interactable = true;
            wrongMailButton.interactable = true;
            backButton.interactable = true;
        }

        /// <summary>
        /// Hides the marker once text is typed; emptying the field does not show the marker again.
        /// </summary>
        private void OnCodeChanged(string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                invalidCode.SetActive(false);
            }
        }

        void OnSubmitClick()
        {
            submitButton.gameObject.SetActive(false);
            submitButtonDisabled.gameObject.SetActive(true);
            DisableButtons();
        }

        void OnBackClick()
        {
            // With no arguments, Begin restarts at the controller's initial state and clears its
            // register flag.
            controller.Begin();
            DisableButtons();
        }

        public override void ShowError(ErrorCode errorCode)
        {
            invalidCode.SetActive(true);
            codeInput.text = string.Empty;
            submitButton.gameObject.SetActive(true);
            submitButtonDisabled.gameObject.SetActive(false);
            // Ends with OnOpened so that the buttons locked by the last click work again.
            OnOpened();
        }
    }
}

/*
 * Step panel where a terms toggle gates the submit button: while the toggle is off, the button is
 * hidden and the optional disabled object is shown. The toggle is cleared whenever the panel is
 * enabled, and a valid submit hides the button again.
 */
using MidaVel.Interface;
using MidaVel.Plugin.Backend;
using UnityEngine;
using UnityEngine.UI;
using static MidaVel.Plugin.SignupWizard.SignupController;

namespace MidaVel.Plugin.SignupWizard
{
    public class UI_SignupWizard_Consent : UI_SignupWizardStep
    {
        [SerializeField]
        private Toggle acceptTerms;

        [SerializeField]
        private Button submitButton;

        [SerializeField]
        private GameObject submitDisabled;
        
        private void Awake()
        {
            UpdateButtonState();
            submitButton.onClick.AddListener(OnSubmitButtonClick);
            acceptTerms.onValueChanged.AddListener((_) => UpdateButtonState());
        }

        void OnEnable()
        {
            acceptTerms.isOn = false;
            UpdateButtonState();
        }

        void UpdateButtonState()
        {
            bool buttonActive = IsFormValid();
            submitButton.gameObject.SetActive(buttonActive);
            // submitDisabled is optional; without it only the submit button changes.
            if (submitDisabled)
            {
                submitDisabled.SetActive(!buttonActive);
            }
        }

        bool IsFormValid()
        {
            return acceptTerms.isOn;
        }

        void OnSubmitButtonClick()
        {
            // The toggle is checked again on click, so the button is swapped only while the terms
            // are accepted.
            if (IsFormValid())
            {
                submitButton.gameObject.SetActive(false);
                if (submitDisabled)
                {
                    submitDisabled.SetActive(true);
                }
            }
        }

        public override void ShowError(ErrorCode errorCode)
        {
            // Errors are only logged here; nothing changes on screen.
            Debug.Log(errorCode);
        }
    }
}

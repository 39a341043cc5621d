/*
 * Runs a phone check in two stages. First the number is sent to the controller to request an SMS.
 * Then the code typed into verificationInput is submitted together with the number. Requesting the
 * SMS locks the number entry, unlocks the code field and hides hidePanel, which has been visible
 * since Awake. The controller answers through callbacks: a failed SMS request unlocks the number
 * entry, a successful verification calls FinishPhoneVerification, and a failed one unlocks submit.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MidaVel.Plugin.SignupWizard
{
    public class UI_SignupWizard_Phone : UI_SignupWizardStep
    {
        [SerializeField] private InputField     phoneInput          = default;
        [SerializeField] private Button        phoneSubmit           = default;
        [SerializeField] private TMP_InputField verificationInput     = default;
        [SerializeField] private Button        submitButton         = default;
        [SerializeField] private Image     hidePanel     = default;


        private void Awake()
        {
			phoneSubmit.onClick.AddListener(PhoneButtonClicked);
			verificationInput.onValueChanged.AddListener(_ => {
				CheckButtonState();
			});
            submitButton.onClick.AddListener(SubmitButtonClicked);
            // hidePanel stays visible from the start until PhoneButtonClicked hides it.
            hidePanel.gameObject.SetActive(true);
        }

        private void OnEnable()
		{
        }

        public override void OnOpened()
        {
            phoneSubmit.interactable = true;
            phoneInput.interactable = true;
            // The code field is locked on each open until a number has been submitted.
            verificationInput.interactable = false;
        }

        private void PhoneButtonClicked()
		{
            phoneSubmit.interactable = false;
            phoneInput.interactable = false;
            verificationInput.interactable = true;
            hidePanel.gameObject.SetActive(false);
            
            // OnSMSSent gets the result; on failure only the number entry is unlocked again, and
            // the code field stays interactable.
            controller.RequestSMS(phoneInput.text, OnSMSSent);
        }

        private void CheckButtonState()
        {
        }

        private void OnSMSSent(bool b)
        {
            if(b)
            {
                print("sms requested. Let's hope it gets there!");
            }
            else
            {
                print("sms didn't get sent. something went bad :(");
                phoneSubmit.interactable = true;
                phoneInput.interactable = true;
            }
        }

        private void OnPhoneVerified(bool success)
        {
            if (success)
            {
                controller.FinishPhoneVerification();
            }
            else
            {
                print("Verification code incorrect");
                submitButton.interactable = true;
            }
        }

        private void SubmitButtonClicked()
        {
            // The number is passed again along with the code; OnPhoneVerified handles the answer
            // and re-enables submit on failure.
            controller.SetPhoneVerificationCode(phoneInput.text, verificationInput.text, OnPhoneVerified);

            submitButton.interactable = false;
        }

        public override void ShowError(SignupController.ErrorCode errorCode)
        {
            print("Error: " + errorCode);
			// Only submit is unlocked here; the number entry stays as it was.
			submitButton.interactable = true;

		}

    }
}

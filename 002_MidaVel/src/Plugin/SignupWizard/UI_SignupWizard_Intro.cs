/*
 * First step of the wizard, offering Facebook login, email login or a return to the game, each
 * passed on to the controller. Which set of three texts is shown depends on
 * controller.registerNewUser and is chosen each time the step opens. A pressed button locks
 * itself, and OnOpened and ShowError unlock all three.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MidaVel.Plugin.SignupWizard
{
	public class UI_SignupWizard_Intro : UI_SignupWizardStep
	{
		[SerializeField] private Button loginFBButton = default;
		[SerializeField] private Button loginEmailButton = default;
		[SerializeField] private Button backToGame = default;
		[SerializeField] private GameObject loginText1 = default;
		[SerializeField] private GameObject loginText2 = default;
		[SerializeField] private GameObject loginText3 = default;
		[SerializeField] private GameObject createText1 = default;
		[SerializeField] private GameObject createText2 = default;
		[SerializeField] private GameObject createText3 = default;

		private void Awake()
		{
			loginFBButton.onClick.AddListener(OnFBClick);
			loginEmailButton.onClick.AddListener(OnEmailClick);
			backToGame.onClick.AddListener(OnBackToGameClick);
		}

		public override void OnOpened()
		{
			backToGame.interactable = true;
			loginEmailButton.interactable = true;
			loginFBButton.interactable = true;

			SetupLoginCreateTexts();
		}

		private void SetupLoginCreateTexts()
		{
			// A new-user signup shows the create texts and hides the login ones, and otherwise the
			// reverse, so exactly one set of three is visible.
			if (controller.registerNewUser)
			{
				loginText1.SetActive(false);
				loginText2.SetActive(false);
				loginText3.SetActive(false);
				createText1.SetActive(true);
				createText2.SetActive(true);
				createText3.SetActive(true);
			}
			else
			{
				loginText1.SetActive(true);
				loginText2.SetActive(true);
				loginText3.SetActive(true);
				createText1.SetActive(false);
				createText2.SetActive(false);
				createText3.SetActive(false);
			}
		}

		private void OnBackToGameClick()
		{
			controller.SkipLogin();
			// Only the pressed button is locked; the other choices stay clickable while the
			// controller handles this one.
			backToGame.interactable = false;
		}

		private void OnEmailClick()
		{
			controller.LoginWithEmail();
			loginEmailButton.interactable = false;
		}

		private void OnFBClick()
		{
			controller.LoginWithFB();
			loginFBButton.interactable = false;
		}
		
		public override void ShowError(SignupController.ErrorCode errorCode)
		{
			loginFBButton.interactable = true;
			loginEmailButton.interactable = true;
			backToGame.interactable = true;
			Debug.Log(errorCode);
		}
	}
}

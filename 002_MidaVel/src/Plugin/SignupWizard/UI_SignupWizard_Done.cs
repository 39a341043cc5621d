/*
 * Final step panel with two exits: My Account asks the controller for the Profile step, and Back
 * to Game closes the flow. Both buttons lock after a click and are unlocked again by OnOpened or
 * an error report.
 */
using MidaVel.Plugin.Backend;
using UnityEngine;
using UnityEngine.UI;
using static MidaVel.Plugin.SignupWizard.SignupController;

namespace MidaVel.Plugin.SignupWizard
{
    public class UI_SignupWizard_Done : UI_SignupWizardStep
    {
        [SerializeField]
        private Button myAccountButton;

        [SerializeField]
        private Button backToGameButton;

        void Awake()
        {
            myAccountButton.onClick.AddListener(OnMyAccountClick);
            backToGameButton.onClick.AddListener(OnBackToGameClick);
        }

        void OnEnable()
        {
        }

        public override void OnOpened()
        {
            myAccountButton.interactable = true;
            backToGameButton.interactable = true;
        }

        void OnBackToGameClick()
        {
            // The buttons are locked only after this call returns. BackToGame throws outside
            // SignupDone, and in that case the buttons stay usable.
            controller.BackToGame();
            myAccountButton.interactable = false;
            backToGameButton.interactable = false;
        }

        void OnMyAccountClick()
        {
            controller.GoToMyAccount();
            myAccountButton.interactable = false;
            backToGameButton.interactable = false;
        }

        public override void ShowError(ErrorCode errorCode)
        {
            myAccountButton.interactable = true;
            backToGameButton.interactable = true;
        }
    }
}

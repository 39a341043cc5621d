/*
 * Unity view that hosts the wizard. On Awake it keeps one orientation container, creates a
 * SignupController on the shared identity backend, and maps each child step panel by its
 * FlowState. ResetInit or UpdateTermsAlone then hands the controller to every panel and starts the
 * flow. Each state change opens the matching panel and hides the previous one. A state with no
 * panel hides the current one and dispatches the closing notifications. Errors go to the panel
 * that is open.
 */
using System.Collections.Generic;
using System.Linq;
using MidaVel.Plugin.Backend;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static MidaVel.Plugin.SignupWizard.SignupController;

namespace MidaVel.Plugin.SignupWizard
{
    public class UI_SignupWizard : MonoBehaviour
    {
        
        public static class NotificationIds
        {
            public const string SignupWizardClosed = "SignupWizardClosed";
        }
        
        /// <summary>
        /// Passed to the controller as the start of a Begin without Facebook. Left at None, that
        /// start has no panel, so the view logs an error and exits the flow.
        /// </summary>
        [SerializeField]
        FlowState initialFlowState = FlowState.None;
        
        private SignupController controller;

        private UI_SignupWizardStep currentOpenPanel;

        [SerializeField]
        private Button closeButton;

        /// <summary>
        /// Keyed by each panel's FlowState; ToDictionary throws if two panels share a state.
        /// </summary>
        private Dictionary<FlowState, UI_SignupWizardStep> panels = new Dictionary<FlowState, UI_SignupWizardStep>();

        [SerializeField]
        private GameObject portraitContainer;

        [SerializeField]
        private GameObject landscapeContainer;


        void Awake()
        {

            // Runs first so that the container chosen below is the one still alive.
            SetupOrientation();
            
            controller = new SignupController(OnFlowStateUpdated, OnError, IdentityBackend.Instance, initialFlowState);
            
            // SetupOrientation has set the destroyed container's field to null, so this picks the
            // one that was kept.
            var usedContainer = portraitContainer == null ? landscapeContainer : portraitContainer;

            // Inactive panels are included so that hidden steps are found, and panels tagged None
            // are left out.
            panels = usedContainer.GetComponentsInChildren<UI_SignupWizardStep>(true)
                                  .Where(s => s.FlowState != FlowState.None)
                                  .ToDictionary(s => s.FlowState);
            
            closeButton.onClick.AddListener(() => controller.CloseLoginFlowAbort());
        }

        private void SetupOrientation()
        {
            // A screen wider than it is tall, for example 1920/1080 ≈ 1.78, keeps landscape; a
            // square or taller screen keeps portrait. The choice is made once, during Awake.
            float aspectRatio = (float)Screen.width / (float)Screen.height;
            if (aspectRatio > 1f)
            {
                Destroy(portraitContainer);
                // Destroy takes effect later in the frame, so the field is set to null here to
                // mark the container as gone straight away.
                portraitContainer = null;
                landscapeContainer.SetActive(true);
            }
            else
            {
                Destroy(landscapeContainer);
                landscapeContainer = null;
                portraitContainer.SetActive(true);
            }
        }

        void SetupPanels()
        {
            foreach (var panel in panels.Values)
            {
                panel.Initialize(controller);
            }
        }

        public void ResetInit(bool loginWithFB = false, bool register = false)
        {
            // Panels are initialized before Begin because Begin fires the first state change
            // synchronously and opens a panel.
            SetupPanels();
            controller.Begin(loginWithFB, register);
        }

        public void UpdateTermsAlone()
        {
            SetupPanels();
            // Opening consent directly also makes it the starting step that
            // CheckIfTermsUpdatedOrClose tests.
            controller.BeginSignupAtSpecificStep(FlowState.UpdatedConsent);
        }
        
        /// <summary>
        /// Hides the previous panel, then shows and notifies the new one; a null panel only hides.
        /// Passing the same panel again deactivates and reactivates it, so its OnEnable runs again.
        /// </summary>
        void OpenPanel(UI_SignupWizardStep panel)
        {
            if (currentOpenPanel)
            {
                currentOpenPanel.gameObject.SetActive(false);
            }

            if (panel)
            {
                panel.gameObject.SetActive(true);
                panel.OnOpened();
            }

            currentOpenPanel = panel;
        }

        void OnFlowStateUpdated(FlowState newState)
        {
            if (panels.ContainsKey(newState))
            {
                OpenPanel(panels[newState]);
            }
            else
            {
                // Close is the only state expected to lack a panel; any other such state is logged
                // as an error before the wizard exits the same way.
                if (newState != FlowState.Close)
                {
                    PVLog.LogError($"There is no panel configured for the flow state {newState}");
                }

                OpenPanel(null);
                ExitFlow();
            }
        }

        void ExitFlow()
        {
            // Sends the controller's authMethod, for example LoginAborted after the close button
            // is used.
            Notifications.Instance.Dispatch(NotificationIds.SignupWizardClosed, controller.authMethod);
            Notifications.Instance.Dispatch("ClosePopup", null);
        }

        void OnError(ErrorCode errorCode)
        {
            // The error is shown by whichever panel is open when the backend answers.
            currentOpenPanel.ShowError(errorCode);
        }
    }
}

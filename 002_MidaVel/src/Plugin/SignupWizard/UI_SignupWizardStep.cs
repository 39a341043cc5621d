/*
 * Base class for signup wizard steps: the controller initializes each step hidden and calls
 * OnOpened when it is shown.
 */
using UnityEngine;

namespace MidaVel.Plugin.SignupWizard
{
    public abstract class UI_SignupWizardStep : MonoBehaviour
    {
        /// <summary>
        /// Serialized in the inspector; it ties this step to one controller flow state.
        /// </summary>
        [SerializeField] SignupController.FlowState flowState = SignupController.FlowState.None;
        public SignupController.FlowState FlowState
        {
            get
            {
                return flowState;
            }
        }
        protected SignupController controller;

        public void Initialize(SignupController c)
        {
            gameObject.SetActive(false);
            controller = c;
        }

        public virtual void OnOpened()
        {
        }

        public abstract void ShowError( SignupController.ErrorCode errorCode );
    }
}

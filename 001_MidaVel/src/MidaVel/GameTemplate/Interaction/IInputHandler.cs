using UnityEngine;

namespace MidaVel.GameTemplate.Interaction
{
    /// <summary>
    /// Used for input handling in your project. It defines what methods a input handler needs to implement
    /// </summary>
    public interface IInputHandler
    {
        /// <summary>
        /// Input finger down
        /// </summary> 
        void OnInputDown(InputAction action);
        /// <summary>
        /// Input finger up
        /// </summary>
        void OnInputUp(InputAction action);
        /// <summary>
        /// Input finger moved
        /// </summary>
        void OnInputMove(InputAction action);
    }
}

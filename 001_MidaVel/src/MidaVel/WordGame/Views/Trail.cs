/*
 * Moves a trail renderer to follow the pointer during a drag and wipes the drawn trail on release.
 * Like the letter input handler, it registers for input on "On New Game" and unregisters on "On
 * Game Over".
 */
using MidaVel.GameTemplate.Interaction;
using MidaVel.Plugin.Backend;
using MidaVel.WordGame.Gamelogic;
using UnityEngine;

namespace MidaVel.WordGame.Views
{
    [RequireComponent(typeof(TrailRenderer))]
    public class Trail : MonoBehaviour, IInputHandler
    {

        TrailRenderer renderer;

        private void OnEnable()
        {

            Notifications.Instance.Register("On New Game", OnNewGame);
            Notifications.Instance.Register("On Game Over", OnGameOver);
            // Cached here because OnInputUp clears it, and RequireComponent makes the
            // TrailRenderer present.
            renderer = GetComponent<TrailRenderer>();
        }

        private void OnDisable()
        {

            Notifications.Instance.Unregister("On New Game", OnNewGame);
            Notifications.Instance.Unregister("On Game Over", OnGameOver);
        }

        void OnNewGame(object payload)
        {
            Notifications.Instance.Dispatch("Register Input", this);
        }

        void OnGameOver(object payload)
        {
            Notifications.Instance.Dispatch("Unregister Input", this);
        }

        public void OnInputDown(InputAction action)
        {
        }

        public void OnInputUp(InputAction action)
        {
            // Clear removes the trail points laid down during the drag that just ended.
            renderer.Clear();
        }

        public void OnInputMove(InputAction action)
        {
            transform.position = action.WorldPosition;
        }
    }
}

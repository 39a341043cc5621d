/*
 * Turns a pointer drag across the letter grid into a played word. Each down or move event casts a
 * ray from the pointer along world +Z. A hit LetterView is appended to the current list, and
 * dragging back onto the second-to-last letter drops the last one. On release, a non-empty list is
 * joined into a string and dispatched on "On Interaction" as a PlayWord move. The component
 * registers for input on "On New Game" and unregisters on "On Game Over".
 */
using MidaVel.GameTemplate.Interaction;
using MidaVel.Plugin.Backend;
using MidaVel.WordGame.Gamelogic;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


namespace MidaVel.WordGame.Views
{



    public class SoupInteraction : MonoBehaviour, IInputHandler
    {
        Game<WordGameData> game;
        List<LetterView> word;


        /// <summary>
        /// Result of the previous raycast. A letter is only added or removed while this is null,
        /// that is, when the previous event hit no letter.
        /// </summary>
        LetterView lastLetterTouched;

        private void OnEnable()
        {

            Notifications.Instance.Register("On New Game", OnNewGame);
            Notifications.Instance.Register("On Game Over", OnGameOver);

        }

        private void OnDisable()
        {

            Notifications.Instance.Unregister("On New Game", OnNewGame);
            Notifications.Instance.Unregister("On Game Over", OnGameOver);

        }

        public void OnInputDown(InputAction action)
        {
            // A new drag starts with an empty word and clears the last hit so the first letter
            // under the pointer can register.
            word = new List<LetterView>();
            lastLetterTouched = null;
            LetterView letterView;
            RaycastLetters(action.ScreenPosition, out letterView);
            lastLetterTouched = letterView;
        }

        public void OnInputMove(InputAction action)
        {
            LetterView letterView;
            RaycastLetters(action.ScreenPosition, out letterView);
            lastLetterTouched = letterView;
        }

        public void OnInputUp(InputAction action)
        {
            if (word.Count > 0)
            {
                string wordPlayed = new string(word.Select(w => w.letter).ToArray());
                Move m = new Move() { moveType = MoveType.PlayWord, word = wordPlayed };
                Notifications.Instance.Dispatch("On Interaction", m);
            }

        }

        public void RaycastLetters(Vector2 screenPos, out LetterView letter)
        {
            if (Raycast(screenPos, out letter) && lastLetterTouched == null)
            {
                if (!word.Contains(letter))
                {
                    word.Add(letter);
                    Notifications.Instance.Dispatch("On Letter Touched", letter);
                }
                //remove if back
                else if (word.Count > 1 && word[word.Count - 2] == letter)
                {
                    // This is backtracking. With the word A,B,C, touching B again removes C and
                    // reports it untouched, while touching A does nothing.
                    var untouchedLetter = word[word.Count - 1];
                    word.RemoveAt(word.Count - 1);
                    Notifications.Instance.Dispatch("On Letter Untouched", untouchedLetter);
                }
            }
        }

        void OnNewGame(object payload)
        {
            Notifications.Instance.Dispatch("Register Input", this);
        }

        void OnGameOver(object payload)
        {
            Notifications.Instance.Dispatch("Unregister Input", this);
        }


        bool Raycast(Vector3 screenPos, out LetterView letter)
        {
            var cam = Camera.main;

            // The Vector2 position is passed with z = 0, so the ray starts at the world point
            // under the pointer on the camera plane.
            var worldPos = cam.ScreenToWorldPoint(screenPos);
            Ray ray = new Ray(worldPos, Vector3.forward);
            RaycastHit hit = new RaycastHit();

            letter = null;

            if (Physics.Raycast(ray, out hit))
            {
                letter = hit.transform.GetComponent<LetterView>();
                return letter != null;
            }
            return false;
        }
    }
}

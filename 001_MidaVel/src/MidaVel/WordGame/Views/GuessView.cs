/*
 * Shows the word the player is spelling as a row of letter images inside a box that grows and
 * shrinks with it. A touch notification appends an image with a pop-in animation, and an untouch
 * notification shrinks away the last one; both restart the animation of the box width. When move
 * results arrive, the box collapses and the letters are animated out, first to last for a played
 * word and last to first for a failed one, and the word is reset. letterRoutines holds the pop-in
 * coroutine of the image at the same index in letterImgs until a removal animation clears it. The
 * first letter of the next word destroys whatever images remain.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MidaVel.Plugin.Backend;
using MidaVel.WordGame.Gamelogic;
using UnityEngine;
using UnityEngine.UI;

namespace MidaVel.WordGame.Views
{
	[RequireComponent(typeof(RectTransform))]
	[RequireComponent(typeof(Image))]
	public class GuessView : MonoBehaviour
	{
		#region Constants
		/// <summary>
		/// Letter images are LETTER_SIZE square; the box is START_SIZE wide for one letter and
		/// grows by one letter width plus the layout spacing for each further letter.
		/// </summary>
		private const float LETTER_SIZE = 115.0f;
		private const float START_SIZE = 225.0f;
		private const float MARGIN = 50.0f;
		#endregion

		#region Serialized Variables
		[SerializeField]
		private AnimationCurve rectScaleUpCurve, rectScaleDownCurve, rectCollapseCurve, transScaleCurve;

		[Header("Tweaking")]
		[Range(0.1f, 2.0f)]
		[SerializeField]
		private float popInTime = 0.55f;

		[Range(0.1f, 2.0f)]
		[SerializeField]
		private float scaleTime = 0.33f;

		[Range(0.1f, 2.0f)]
		[SerializeField]
		private float closeTime = 0.4f;

		[Header("References")]
		[SerializeField]
		private GameObject letterPrefab;
		[SerializeField]
		private GameObject letterBGPrefab;

		[SerializeField]
		private HorizontalLayoutGroup layoutGroup;
        #endregion

        #region Private Variables
        private bool fadingIn;
		private string word;

		private RectTransform rectTransform, layoutRect;
		private Alphabet alphabet;
		private Image letterBox;

		private List<Image> letterImgs;

		/// <summary>
		/// Kept so a newer results animation, or the first letter of a new word, can stop a removal
		/// that is still running.
		/// </summary>
		private IEnumerator removeLettersCo;

		/// <summary>
		/// Only one box-width animation runs at a time: each caller stops the previous one through
		/// StopRectScale before starting a new one.
		/// </summary>
		private IEnumerator scaleTransRoutine, scaleRectRoutine;

		private List<IEnumerator> letterRoutines;
		#endregion

		#region MonoBehavior Overrides
		private void Awake()
		{
			word = string.Empty;
			letterImgs = new List<Image>();
			letterRoutines = new List<IEnumerator>();

			alphabet = Resources.Load<Alphabet>("Alphabet");

            rectTransform = GetComponent<RectTransform>();
			layoutRect = layoutGroup.GetComponent<RectTransform>();

			letterBox = GetComponent<Image>();
		}

        private void OnEnable()
        {
            Notifications.Instance.Register("On Letter Touched", AddLetter);
			Notifications.Instance.Register("On Letter Untouched", RemoveLetter);

            Notifications.Instance.Register("On New Game", OnNewGame);
            Notifications.Instance.Register("On Game Over", OnGameOver);
            Notifications.Instance.Register("On move results generated", OnMoveResults);
        }

        private void OnDisable()
        {
			Notifications.Instance.Unregister("On Letter Touched", AddLetter);
			Notifications.Instance.Unregister("On Letter Untouched", RemoveLetter);

            Notifications.Instance.Unregister("On New Game", OnNewGame);
            Notifications.Instance.Unregister("On Game Over", OnGameOver);
            Notifications.Instance.Unregister("On move results generated", OnMoveResults);
        }
        #endregion

        #region Notification callback Functions
        void OnNewGame(object payload)
        {
            // Registers this view as an input target for the length of a round; OnGameOver undoes
            // it.
            Notifications.Instance.Dispatch("Register Input", this);
        }

		void OnGameOver(object payload)
		{
			Notifications.Instance.Dispatch("Unregister Input", this);
        }

        public void AddLetter(object payload)
        {
            if (payload is LetterView)
            {
                LetterView letterView = payload as LetterView;

                //Clear the generated words when this is the first character to be added.
                if (word.Length == 0)
                {
                    // A removal animation from the last results may still be running on the images
                    // destroyed just below, so it is stopped first.
                    if (removeLettersCo != null)
                        StopCoroutine(removeLettersCo);

                    for (int i = letterImgs.Count - 1; i >= 0; i--)
                    {
                        Destroy(letterImgs[i].gameObject);
                    }
					// The pop-in coroutines are stopped and dropped along with their images, so
					// both lists start the new word empty together.
					for (int i = 0; i < letterRoutines.Count; i++)
					{
						StopCoroutine(letterRoutines[i]);
					}

                    letterImgs.Clear();
					letterRoutines.Clear();
                }

				//Update the undelying word
                word += letterView.letter;

				//Add a graphic element to represent the letter
                Image letterImg = GenerateLetter(letterView.letter);
				// The IEnumerator is stored before it is started so it can be stopped later by its
				// index.
				letterRoutines.Add(ScaleObjectOnShow(letterImg.rectTransform));
				StartCoroutine(letterRoutines[letterRoutines.Count - 1]);
				letterImgs.Add(letterImg);

				StopRectScale();
				// The box animates to the width for the new count; three letters give 225 + 2 ×
				// 115 + 2 × spacing.
				scaleRectRoutine = ScaleRect(letterImgs.Count, scaleTime);
				StartCoroutine(scaleRectRoutine);
            }
        }

		public void RemoveLetter(object payload)
		{
			if (payload is LetterView)
			{
				//Remove one letter from the word
				word = word.Remove(word.Length - 1);

				//Scale down and destroy the bottom letter from the representation
				Image letterImg = letterImgs[letterImgs.Count - 1];
				// The last pop-in coroutine is stopped so it cannot keep resizing the image while
				// it shrinks.
				StopCoroutine(letterRoutines[letterImgs.Count - 1]);
				letterRoutines.RemoveAt(letterRoutines.Count - 1);
				// The image leaves the list at once, but it is destroyed only when its 0.2-second
				// hide animation ends, through the callback.
				StartCoroutine(ScaleObjectOnHide(letterImg.rectTransform, 0.2f, () => Destroy(letterImg.gameObject)));
				letterImgs.RemoveAt(letterImgs.Count - 1);

				StopRectScale();
				scaleRectRoutine = ScaleRect(letterImgs.Count, scaleTime);
				StartCoroutine(scaleRectRoutine);
			}
		}

		public void OnMoveResults(object payload)
		{
			if(payload is MoveResult[])
			{
				MoveResult[] results = (MoveResult[])payload;

				//Scale the box down immidiately to close and clean the view,
				StopRectScale();
				// Passing -1.0f selects the float overload, which targets an absolute width, so
				// the box collapses. The time grows by 0.05 s per letter: with a closeTime of 0.4,
				// four letters close over 0.6 s.
				scaleRectRoutine = ScaleRect(-1.0f, closeTime + (letterImgs.Count * 0.05f));
				StartCoroutine(scaleRectRoutine);

				// Through the else-if, a played word takes priority over a failed one when both
				// appear in the results.
				if(results.Any(mr => mr.moveResult == MoveResult.MoveResultType.PlayedWord))
				{
					//Remove the letters out of the word
					if(removeLettersCo != null)
						StopCoroutine(removeLettersCo);

					// letterImgs itself is passed, so the removal animates the same images that
					// the next word's first letter destroys.
					removeLettersCo = RemoveLettersCo(letterImgs, true);
					StartCoroutine(removeLettersCo);
				}
				else if(results.Any(mr => mr.moveResult == MoveResult.MoveResultType.FailedWord))
				{
					//Remove the letters out of the word
					if(removeLettersCo != null)
						StopCoroutine(removeLettersCo);

					removeLettersCo = RemoveLettersCo(letterImgs, false);
					StartCoroutine(removeLettersCo);

					SoundManager.Instance.PlaySound("UntouchLetter");
				}

				//Clear the word
				word = string.Empty;
			}
		}
		#endregion

        /// <summary>
        /// The image is parented under the layout group, which places it in the row; its size is
        /// fixed square, and its sprite comes from the Alphabet resource.
        /// </summary>
        private Image GenerateLetter(char character)
		{
			GameObject letterObj = Instantiate(letterPrefab, layoutGroup.transform, false);

			Image letter = letterObj.GetComponent<Image>();

			Vector2 defaultSize = new Vector2(LETTER_SIZE, LETTER_SIZE);
			letter.rectTransform.sizeDelta = defaultSize;
			letter.sprite = alphabet.GetLetterImage(character);

			letter.enabled = true;

			return letter;
		}

		private void TransScaleInstant(int numberOfLetters)
		{
			rectTransform.sizeDelta = new Vector2(START_SIZE + ((float)(numberOfLetters - 1) * LETTER_SIZE), rectTransform.sizeDelta.y);
		}

		private void StopTransScale()
		{
			if (scaleTransRoutine != null)
				StopCoroutine(scaleTransRoutine);
		}

		private void StopRectScale()
		{
			if (scaleRectRoutine != null)
				StopCoroutine(scaleRectRoutine);
		}

		/// <summary>
		/// One letter every 0.05 s, the pop-in coroutine at the same index is stopped and a
		/// 0.2-second hide animation starts. The images are only shrunk here, never destroyed.
		/// Letters are read by index from letterRoutines, so that list must be at least as long as
		/// letters.
		/// </summary>
		private IEnumerator RemoveLettersCo(List<Image> letters, bool successfulWord = false, Action callback = null)
		{
			//Short twit: while successful, it should go from the first one to the last one, otherwise from the last one to the first one.
			if (successfulWord)
			{
				//successful word-animation
                for (int i = 0; i < letters.Count; i++)
                {
					StopCoroutine(letterRoutines[i]);
					StartCoroutine(ScaleObjectOnHide(letters[i].rectTransform, 0.2f));
					yield return new WaitForSeconds(0.05f);
                }
			}
			else
			{
				//failed word-animation
				for (int i = letters.Count - 1; i >= 0; i--)
				{
					StopCoroutine(letterRoutines[i]);
					StartCoroutine(ScaleObjectOnHide(letters[i].rectTransform, 0.2f));
					yield return new WaitForSeconds(0.05f);
				}
			}
			// The stopped routines are dropped. letterImgs still holds the shrunken images until
			// the next word starts.
			letterRoutines.Clear();
		}

		private IEnumerator ScaleTrans(bool scaleUp, float timeScale = 1.0f)
		{
			float startSize = transform.localScale.x;
			float endSize = scaleUp ? 1 : 0;

			float t = 0;
			while (t < 1.0f)
			{
				t += Time.deltaTime / timeScale;
				float currentSize = Mathf.Lerp(startSize, endSize, transScaleCurve.Evaluate(t));
				transform.localScale = new Vector3(currentSize, transform.localScale.y, transform.localScale.z);
				yield return null;
			}

			rectTransform.localScale = new Vector3(endSize, transform.localScale.y, transform.localScale.z);
		}

		/// <summary>
		/// Animates the box width from its current value to the width for numberOfLetters, using
		/// the up curve when growing and the down curve otherwise; LerpUnclamped lets the curves
		/// overshoot. Zero letters give 225 - 115 - spacing.
		/// </summary>
		private IEnumerator ScaleRect(int numberOfLetters, float timeScale = 1.0f)
		{
			float startSize = rectTransform.sizeDelta.x;

			float endSize = START_SIZE + (((float)numberOfLetters - 1) * LETTER_SIZE) + ((float)(numberOfLetters - 1) * layoutGroup.spacing);
			AnimationCurve curve = (endSize > startSize) ? rectScaleUpCurve : rectScaleDownCurve;

			float t = 0;
			while (t < 1.0f)
			{
				// timeScale is the duration in seconds. The last step can push t past 1, so the
				// width is snapped to the exact end value after the loop.
				t += Time.deltaTime / timeScale;
				float currentSize = Mathf.LerpUnclamped(startSize, endSize, curve.Evaluate(t));
				rectTransform.sizeDelta = new Vector2(currentSize, rectTransform.sizeDelta.y);
				yield return null;
			}

			rectTransform.sizeDelta = new Vector2(endSize, rectTransform.sizeDelta.y);
		}

        /// <summary>
        /// The same animation toward an absolute width, using the collapse curve instead of the
        /// down curve whenever the box shrinks.
        /// </summary>
        private IEnumerator ScaleRect(float size, float timeScale = 1.0f)
        {
            float startSize = rectTransform.sizeDelta.x;

            float endSize = size;
            AnimationCurve curve = (endSize > startSize) ? rectScaleUpCurve : rectCollapseCurve;

            float t = 0;
            while (t < 1.0f)
            {
                t += Time.deltaTime / timeScale;
                float currentSize = Mathf.LerpUnclamped(startSize, endSize, curve.Evaluate(t));
                rectTransform.sizeDelta = new Vector2(currentSize, rectTransform.sizeDelta.y);
                yield return null;
            }

            rectTransform.sizeDelta = new Vector2(endSize, rectTransform.sizeDelta.y);
        }

		/// <summary>
		/// Grows the letter from zero to its current size along smallBounce over about one second.
		/// The size is set before t advances and there is no final snap, so the last size is the
		/// curve value at the last t below 1.
		/// </summary>
		private IEnumerator ScaleObjectOnShow(RectTransform letter)
		{
			Vector2 startSize = letter.sizeDelta;

			float t = 0;
			while (t < 1.0f)
			{
				letter.sizeDelta = startSize * Mathf.LerpUnclamped(0.0f, 1.0f, Curves.Instance.smallBounce.Evaluate(t));
                t += Time.deltaTime;
				yield return null;
			}
		}

		/// <summary>
		/// Sets the size to startSize × (1 - undershoot(t)) over timeScale seconds, so 0.2 lasts a
		/// fifth of a second. After the loop the size is set from the curve at 1, and then the
		/// callback runs.
		/// </summary>
		private IEnumerator ScaleObjectOnHide(RectTransform letter, float timeScale = 1.0f, Action callback = null)
		{
			Vector2 startSize = letter.sizeDelta;

			float t = 0.0f;
			while (t < 1.0f)
			{
				letter.sizeDelta = startSize * (1.0f - Mathf.LerpUnclamped(0.0f, 1.0f, Curves.Instance.undershoot.Evaluate(t)));
				t += (Time.deltaTime / timeScale);
				yield return null;

				//The letter may have been destroyed externally in the meantime.
				if(letter == null)
				{
					yield break;
				}
			}

			letter.sizeDelta = startSize * (1.0f - Mathf.LerpUnclamped(0.0f, 1.0f, Curves.Instance.undershoot.Evaluate(1.0f)));

            if (callback != null)
                callback();
		}
	}
}

/*
 * Builds and drives the ring of letter objects for one word round. NewGame destroys the letters
 * from any earlier round, takes the level's first word as the key word, and spawns one letter per
 * character at positions from LetterCircle. The board then reacts to notifications. Touched
 * letters half-dissolve and are tracked while the touch sound's pitch rises; untouched ones pop
 * back and lower it. A Move interaction pops every tracked letter back and resets the pitch, and a
 * Shuffle move result or the F key rearranges the letters through Shuffler.
 */
using UnityEngine;
using MidaVel.Plugin.Backend;
using MidaVel.WordGame.Gamelogic;
using System.Collections.Generic;
using System.Linq;
using TMPro;

namespace MidaVel.WordGame.Views
{
	public class GameBoard : MonoBehaviour
	{
		public GameObject LetterPrefab;

		public LetterView[] Letters;

		public Vector3 center;
		public float radius;

		public string keyWord;

		/// <summary>
		/// Spawned letter objects of the current round; NewGame destroys and empties them before
		/// spawning new ones.
		/// </summary>
		private List<GameObject> lettersInGame = new List<GameObject>();

		private const float PITCH_INCREASE = 0.1f;
		private const float START_PITCH = 0.9f;

		/// <summary>
		/// Letters currently touched, in touch order; a Move interaction pops them all back and
		/// empties the list.
		/// </summary>
		private List<LetterView> lettersInSoup = new List<LetterView>();
		/// <summary>
		/// The first touch plays at 0.9 and each later touch adds 0.1, so the third touched letter
		/// plays at 1.1.
		/// </summary>
		private float letterPitch = START_PITCH;

		private void OnEnable()
		{
			Notifications.Instance.Register("On move results generated", OnMoveResults);

			Notifications.Instance.Register("On Letter Touched", OnLetterInteraction);
			Notifications.Instance.Register("On Letter Untouched", OnLetterUntouched);
			Notifications.Instance.Register("On Interaction", OnWordInteraction);
		}

		private void OnDisable()
		{
			Notifications.Instance.Unregister("On move results generated", OnMoveResults);

			Notifications.Instance.Unregister("On Letter Touched", OnLetterInteraction);
			Notifications.Instance.Unregister("On Letter Untouched", OnLetterUntouched);

			Notifications.Instance.Unregister("On Interaction", OnWordInteraction);
		}

		public void NewGame(Game<WordGameData> game)
		{
			if (lettersInGame.Count > 0)
			{
				for (int i = 0; i < lettersInGame.Count; i++)
				{
					Destroy(lettersInGame[i].gameObject);
				}

				lettersInGame.Clear();
			}

			LetterCircle lc = new LetterCircle();

			// Only the first word of the level supplies the board's letters: one letter object per
			// character, repeated characters included.
			string[] words = (game.Level as WordGameLevel).words;
			keyWord = words.First();

			int numLetters = keyWord.Length;
			// Randomized by default, so the key word is not spelled in order around the circle.
			Vector3[] positions = lc.GetLetterPositions(numLetters, radius, center);

			Alphabet alphabet = Resources.Load<Alphabet>("Alphabet");

			for (int i = 0; i < numLetters; i++)
			{
				GameObject spawnedLetter = Instantiate(LetterPrefab, transform);
				spawnedLetter.transform.position = positions[i];

				LetterView lv = spawnedLetter.GetComponent<LetterView>();

				lv.letter = keyWord[i];
				lv.spriteRenderer.sprite = alphabet.GetLetterImage(keyWord[i]);

				// A new property block sets the sprite texture and a fade value of zero, so each
				// letter starts undissolved; LetterView's animations later write the same two
				// properties.
				MaterialPropertyBlock mpb = new MaterialPropertyBlock();
				mpb.SetTexture("_MainTex", lv.spriteRenderer.sprite.texture);
				mpb.SetFloat("_FadeValue", 0.0f);
				lv.spriteRenderer.SetPropertyBlock(mpb);

				// Setup records the current position as the idle anchor, so it has to come after
				// the position is assigned above.
				lv.Setup();
				lettersInGame.Add(spawnedLetter);
			}
		}

		private void Update()
		{
			if (Input.GetKeyDown(KeyCode.F))
			{
				// The F key triggers the same shuffle and sound as a Shuffle move result.
				Shuffler.Shuffle(lettersInGame, center, radius);
				SoundManager.Instance.PlaySound("Shuffle");
			}
		}

		private void OnMoveResults(object payload)
		{
			if(payload is MoveResult[] results)
			{
				if(results.Any(mr => mr.moveResult == MoveResult.MoveResultType.Shuffle))
				{
					Shuffler.Shuffle(lettersInGame, center, radius);
					SoundManager.Instance.PlaySound("Shuffle");
				}
			}
		}

		private void OnLetterInteraction(object payload)
		{
			if(payload is LetterView)
			{
				LetterView lv = (LetterView)payload;
				lv.HalfDissolve();

				lettersInSoup.Add(lv);

				SoundManager.Instance.PlaySound("TouchLetter", pitch: letterPitch);
				letterPitch += PITCH_INCREASE;
			}
		}

		private void OnLetterUntouched(object payload)
		{
			if(payload is LetterView)
			{
				LetterView lv = payload as LetterView;
				lv.PopupFromSoup();

				lettersInSoup.Remove(lv);

				// Undoes one touch's increase before playing. Touching at 0.9 leaves the pitch at
				// 1.0, and untouching brings it back to 0.9, so the sound repeats that letter's
				// touch pitch.
				letterPitch -= PITCH_INCREASE;

				SoundManager.Instance.PlaySound("TouchLetter", pitch: letterPitch);
			}
		}

		private void OnWordInteraction(object payload)
		{
			if(payload is Move)
			{
				for (int i = 0; i < lettersInSoup.Count; i++)
				{
					lettersInSoup[i].PopupFromSoup();
				}

				lettersInSoup.Clear();

				// Ready for the next word, so its first touched letter plays at 0.9 again.
				letterPitch = START_PITCH;
			}
		}

		private void OnDrawGizmos()
		{
			Gizmos.DrawWireSphere(center, radius);
			// The inner sphere is drawn at one tenth of the radius.
			Gizmos.DrawWireSphere(center, (radius * 1 / (float)10));
		}
	}
}

/*
 * Builds a row of letter objects for a word, each placed under its own background instance and
 * starting hidden, then reveals them one at a time by index or all together.
 */
using UnityEngine;

namespace MidaVel.WordGame.Views
{
    public class SolutionWordView : MonoBehaviour
    {
        public string word;
        public GameObject[] LetterBackgrounds;
        public GameObject[] letters;

        /// <summary>
        /// Each character gets one background and one inactive letter, with letters[i] matching
        /// word[i], so a 4-letter word creates 8 objects.
        /// </summary>
        public void Init(string word, GameObject letterPrefab, GameObject letterBGPrefab)
        {
            this.word = word;
            var l = word.Length;
            letters = new GameObject[l];

            for (int i = 0; i < l; i++)
            {
                GameObject background = Instantiate(letterBGPrefab, this.transform);
                GameObject letter = Instantiate(letterPrefab, background.transform);
                letter.SetActive(false);
                letters[i] = letter;
            }
        }

        public void AddLetter(int position)
        {
            letters[position].SetActive(true);
        }

        public void AddWord()
        {
            System.Array.ForEach(letters, l => l.SetActive(true));
        }
    }
}

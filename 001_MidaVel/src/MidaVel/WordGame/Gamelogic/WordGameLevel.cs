/*
 * Data for one word game: WordGameData is the mutable per-play state that the move commands
 * update, and WordGameLevel holds a level's word list and difficulty values.
 */
using System;
using System.Linq;

namespace MidaVel.WordGame.Gamelogic
{
    [Serializable]
    public class WordGameData : GameData
    {
        public WordGameData()
        {
            // The start time comes from Unity's Time.time, in seconds since the app started.
            timeStarted = UnityEngine.Time.time;
            wordsEntered = new string[0];

            movesUsed = 0;
        }

        public string[] wordsEntered;
        public int[] hintsGiven;
        public int movesUsed;
        public float timeStarted;
    }

    public class WordGameLevel : Level
    {
        public string[] words;
        public float averageDifficulty;
        public float totalDifficulty;

        public int id;

        public WordGameLevel() { }

        /// <summary>
        /// Exact, case-sensitive comparison against each level word.
        /// </summary>
        internal bool Contains(string word)
        {
            return words.Any(w => w == word);
        }
    }
}

/*
 * Builds the grid of answer slots for a new level and reveals words or hint letters as moves come
 * in. OnNewGame orders the level's words, destroys the old columns and makes new ones, keeping
 * each real WordView in wordViews in display order. OnMoveResults finds views in that list by word
 * or by index, so the list and the display order must match. Both handlers are registered only
 * while the component is enabled.
 */
using UnityEngine;
using TMPro;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MidaVel.Plugin.Backend;
using MidaVel.WordGame.Views;
using System.Timers;
using Timer = System.Timers.Timer;

namespace MidaVel.WordGame.Views
{
    public class SolutionView : MonoBehaviour
    {
        private const int MAX_WORDS_PER_COLUMN = 4;

        [SerializeField]
        protected GameObject ColumnPrefab;
        [SerializeField]
        protected GameObject WordPrefab;
        [SerializeField]
        protected GameObject FakeWordPrefab;
        [SerializeField]
        protected GameObject LetterBGPrefab;
        [SerializeField]
        protected GameObject LetterPrefab;
        [SerializeField]
        protected GameObject CorrectLetterParticles;
        [SerializeField]
        protected GameObject CorrectStarLetterParticles;
        [SerializeField]
        protected GameObject CoinRewardPrefab;
        [SerializeField]
        protected Transform LayoutGroup;
        [SerializeField]
        protected List<WordView> wordViews;
        protected List<GameObject> columns;

        private void OnEnable()
        {
            Notifications.Instance.Register("On move results generated", OnMoveResults);

            Notifications.Instance.Register("On New Game", OnNewGame);
        }

        private void OnDisable()
        {
            Notifications.Instance.Unregister("On move results generated", OnMoveResults);

            Notifications.Instance.Unregister("On New Game", OnNewGame);
        }

        private void OnNewGame(object payload)
        {
            if (payload is MidaVel.WordGame.Gamelogic.Game<MidaVel.WordGame.Gamelogic.WordGameData>)
            {
                // The level counts as a star level when the player's nextStarLevel equals their
                // progress.
                bool isNextStarLevel = (BackendAdapter.Instance.GetPlayer().nextStarLevel) == (BackendAdapter.Instance.GetPlayer().progress) ? true : false;
                var game = payload as MidaVel.WordGame.Gamelogic.Game<MidaVel.WordGame.Gamelogic.WordGameData>;
                var level = game.Level as MidaVel.WordGame.Gamelogic.WordGameLevel;

                string[] sortedWords = level.words.OrderBy(word => word.Length).ToArray();
      
                // Words are ordered by length, then the level's first word is swapped into the
                // last slot. For example, {"CAT","HOUSE","TEA"} sorts to {"CAT","TEA","HOUSE"},
                // and CAT at index 0 trades places with HOUSE, giving {"HOUSE","TEA","CAT"}.
                int indexOfWord = Array.IndexOf(sortedWords, level.words[0]);

                if (indexOfWord != sortedWords.Length - 1)
                {
                    string tmp = sortedWords[sortedWords.Length - 1];
                    sortedWords[sortedWords.Length - 1] = level.words[0];
                    sortedWords[indexOfWord] = tmp;
                }

                int wordCount = sortedWords.Length;


                int columnCount = Mathf.CeilToInt((float)wordCount / (float)MAX_WORDS_PER_COLUMN);

                if (columns != null)
                {
                    foreach (GameObject o in columns)
                        Destroy(o);
                    columns.Clear();
                }

                wordViews = new List<WordView>();
                columns = new List<GameObject>();

                // Seven words give ceil(7/4) = 2 columns of ceil(7/2) = 4: column 0 holds words
                // 0–3 and column 1 holds words 4–6. Ten words give 3 columns of 4, filled 4, 4, 2.
                int wordsPerColumn = Mathf.CeilToInt((float)wordCount / (float)columnCount);

                for (int c = 0; c < columnCount; c++)
                {
                    GameObject columnInstance = Instantiate(ColumnPrefab, LayoutGroup);
                    columns.Add(columnInstance);

                    for (int w = c * wordsPerColumn; w < (1 + c) * wordsPerColumn; w++)
                    {

                        // The last column may run short, so the range stops at the word count.
                        if (w >= wordCount)
                            break;

                        GameObject wordInstance = Instantiate(WordPrefab, columnInstance.transform);
                        var wordView = wordInstance.GetComponent<WordView>();
                        wordViews.Add(wordView);

                        bool isStarWord = false;
                        GameObject coinPrefab = null;

                        // Only on a star level, and only for the word equal to the level's first
                        // word, does the star particles and coin prefab apply.
                        if (isNextStarLevel && level.words[0] == sortedWords[w])
                        {
                            isStarWord = true;
                            coinPrefab = CoinRewardPrefab;

                        }
                        wordView.Init(sortedWords[w], LetterPrefab, LetterBGPrefab, isStarWord ? CorrectStarLetterParticles : CorrectLetterParticles, coinPrefab, columnCount == 1, false, isStarWord);
                    }

                    // When the word count is odd, column index 1 gets an extra filler word (five
                    // words become 3 + 2 + filler). The filler is not added to wordViews, so move
                    // results never address it.
                    if (c == 1 && wordCount % 2 == 1)
                    {

                        GameObject wordInstance = Instantiate(WordPrefab, columnInstance.transform);
                        var wordView = wordInstance.GetComponent<WordView>();
                        wordView.Init("F", LetterPrefab, LetterBGPrefab, CorrectLetterParticles, null, columnCount == 1, true, false);
                    }
                }
            }
        }

        private void OnMoveResults(object payload)
        {

            if (payload is MidaVel.WordGame.Gamelogic.MoveResult[])
            {
                var moveResults = (MidaVel.WordGame.Gamelogic.MoveResult[])payload;
                Action finishedCallback = null;
                // A won game locks the board at once, and "Game Is Over" is sent only as the
                // callback once the reveal below finishes.
                if (moveResults.Any(mr => mr.moveResult == MidaVel.WordGame.Gamelogic.MoveResult.MoveResultType.WonGame))
                {
                    Notifications.Instance.Dispatch("Lock Gameboard");
                    finishedCallback = () =>
                    {
                        Notifications.Instance.Dispatch("Game Is Over");
                    };
                }

                if (moveResults.Any(mr => mr.moveResult == MidaVel.WordGame.Gamelogic.MoveResult.MoveResultType.PlayedWord))
                {
                    var moveResult = moveResults.First(mr => mr.moveResult == MidaVel.WordGame.Gamelogic.MoveResult.MoveResultType.PlayedWord);
                    // Only the first played word is shown. First throws if no view holds that
                    // word.
                    var wordView = wordViews.First(wv => wv.word == moveResult.wordPlayed.wordPlayed);
                    wordView.ShowWord(finishedCallback);
                }

                if (moveResults.Any(mr => mr.moveResult == MidaVel.WordGame.Gamelogic.MoveResult.MoveResultType.ShowHint))
                {
                    var moveResult = moveResults.First(mr => mr.moveResult == MidaVel.WordGame.Gamelogic.MoveResult.MoveResultType.ShowHint);
                    // hint.wordIndex indexes wordViews, which is in the sorted-and-swapped display
                    // order, not the order of level.words.
                    var wv = wordViews[moveResult.hint.wordIndex];
                    wv.ShowLetter(moveResult.hint.letterIndex, finishedCallback);
                }
            }
        }
    }
}

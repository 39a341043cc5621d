/*
 * Hint move: each play reveals one more letter of an unsolved word, or plays the word outright
 * when only its last letter is left, and charges one "hints" item from the economy. Words are
 * visited in order of length, with the level's first word forced to the end. Hints go round-robin,
 * so each word gets a letter before any word gets a second. GetMoves offers the hint only while
 * the economy can pay for it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MidaVel.WordGame.Gamelogic {
    public class PlayHintCommand : MoveCommand
    {
        public const string HINT = "hints";

        public PlayHintCommand()
        {
            AssociatedMove = MoveType.PlayHint;
        }

        public override IEnumerable<MoveResult> Do(GameData gameData, Level level, GameEconomy economy, Move move)
        {
            if (gameData is WordGameData && level is WordGameLevel)
            {
                var wordGameData = gameData as WordGameData;
                var l = level as WordGameLevel;

                // OrderBy is stable, so equal-length words keep level order; the level's first
                // word is then swapped into the last slot. Hint and played-word indices refer to
                // this reordered array.
                string[] words = l.words.OrderBy(word => word.Length).ToArray();
                int indexOfOtherWord = Array.IndexOf(words, l.words[0]);
                if (indexOfOtherWord != words.Length - 1)
                {
                    string temp = words[words.Length - 1];
                    words[words.Length - 1] = l.words[0];
                    words[indexOfOtherWord] = temp;

                }

                int wordIndex = 0;
                int letterIndex = 0;
                string[] existingWords = wordGameData.wordsEntered;
                int length = existingWords.Length;
                // hintsGiven counts the letters revealed per word in the reordered array; it is
                // created on the first hint.
                var hintsGiven = wordGameData.hintsGiven ?? new int[words.GetLength(0)];
                bool hintGenerated = false;

                while (!hintGenerated)
                {
                    // Picks the first unsolved word whose hint count is at or below the current
                    // letter position, scanning positions from 0 upward; e.g. with foo, bar,
                    // foobar and no hints, successive calls give f (foo), b (bar), f (foobar),
                    // then o (foo).
                    if (letterIndex >= hintsGiven[wordIndex] && words[wordIndex].Length > letterIndex && !existingWords.Contains(words[wordIndex]))
                    {
                        if (letterIndex < words[wordIndex].Length - 1)
                        {
                            var hint = new Hint()
                            {
                                hintLetter = words[wordIndex][letterIndex],
                                wordIndex = wordIndex,
                                letterIndex = letterIndex
                            };

                            yield return new MoveResult() { hint = hint, moveResult = MoveResult.MoveResultType.ShowHint};
                            hintGenerated = true;
                        }
                        else if (letterIndex == words[wordIndex].Length - 1)
                        {
                            var wordPlayed = new WordPlayed()
                            {
                                wordIndex = wordIndex,
                                wordPlayed = words[wordIndex]
                            };

                            yield return new MoveResult() { moveResult = MoveResult.MoveResultType.PlayedWord, wordPlayed = wordPlayed };
                            Array.Resize(ref existingWords, length + 1);
                            existingWords[length] = words[wordIndex];
                            wordGameData.wordsEntered = existingWords;

                            // A hint that completes the last word also yields WonGame.
                            if (existingWords.Length == words.Length)
                            {
                                yield return new MoveResult() { moveResult = MoveResult.MoveResultType.WonGame };
                            }
                            hintGenerated = true;
                        }
                    }
                    else
                    {
                        wordIndex++;
                    }

                    // Once every word has been tried at this position, the scan moves to the next
                    // letter.
                    if (wordIndex >= l.words.GetLength(0))
                    {
                        wordIndex = 0;
                        letterIndex++;
                    }

                    if(hintGenerated)
                    {
                        // The word's count is raised and the item charged after the result is
                        // yielded; Game.PlayMove's ToArray makes these run, and ConsumeItem throws
                        // if the player can no longer afford it.
                        hintsGiven[wordIndex]++;
                        wordGameData.hintsGiven = hintsGiven;
                        economy.ConsumeItem(HINT);
                    }

                }
            }
        }

        public override IEnumerable<Move> GetMoves(GameData gameData, Level level, GameEconomy economy)
        {
            if(economy.CanAffordItem(HINT))
            {
                yield return new Move() { moveType = MoveType.PlayHint };
            }
        }
    }
}

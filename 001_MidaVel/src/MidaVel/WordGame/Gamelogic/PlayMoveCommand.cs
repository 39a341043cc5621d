/*
 * Word move: the played word counts if the level contains it and it was not entered before. A
 * counted word is appended to the entered words with a PlayedWord result, plus WonGame once every
 * level word is entered; otherwise FailedWord is yielded. GetMoves always offers this move.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MidaVel.WordGame.Gamelogic
{
    public class PlayMoveCommand : MoveCommand
    {
        public PlayMoveCommand()
        {
            AssociatedMove = MoveType.PlayWord;
        }
                
        public override IEnumerable<MoveResult> Do(GameData gameState, Level currentLevel, GameEconomy economy, Move move)
        {
            var level = currentLevel as WordGameLevel;
            var state = gameState as WordGameData;
            string[] existingWords = state.wordsEntered;
            int length = existingWords.Length;
            // Every attempt counts as a move, failed ones included.
            state.movesUsed++;

            if (level.Contains(move.word) && !state.wordsEntered.Contains(move.word))
            {
                Array.Resize(ref existingWords, length + 1);
                existingWords[length] = move.word;

                // wordIndex is the position of the first equal entry in level.words; matching is
                // exact and case-sensitive.
                yield return new MoveResult() { moveResult = MoveResult.MoveResultType.PlayedWord, wordPlayed = new WordPlayed() { wordIndex = level.words.Select((w, i) => new { word = w, index = i }).First(w => w.word == move.word).index, wordPlayed = move.word } };
                if (existingWords.Length == level.words.Length)
                {
                    yield return new MoveResult() { moveResult = MoveResult.MoveResultType.WonGame };

                }
                // The grown array is stored after the results are yielded, so it only takes effect
                // when the iterator runs to its end, as it does in Game.PlayMove.
                state.wordsEntered = existingWords;
            }
            else
            {
                yield return new MoveResult() { moveResult = MoveResult.MoveResultType.FailedWord };
            }
        }

        public override IEnumerable<Move> GetMoves(GameData gameData, Level level, GameEconomy economy)
        {
            yield return new Move() { moveType = MoveType.PlayWord };
        }
    }
}

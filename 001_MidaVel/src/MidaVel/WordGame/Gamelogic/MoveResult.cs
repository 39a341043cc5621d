/*
 * Outcome of one move: moveResult names its kind, and the hint, wordPlayed and shuffle fields hold
 * the details for the matching kinds.
 */
namespace MidaVel.WordGame.Gamelogic
{    
    public struct MoveResult
    {    
        public MoveResultType moveResult;
        public Hint hint;
        public WordPlayed wordPlayed;
        public Shuffle shuffle;

        public enum MoveResultType
        {
            PlayedWord,
            FailedWord,
            ShowHint,
            WonGame,
            Shuffle
        }
    }
}

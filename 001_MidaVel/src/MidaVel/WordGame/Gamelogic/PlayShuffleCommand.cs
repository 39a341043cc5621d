/*
 * Shuffle move: always available and free. Do only yields a Shuffle result and leaves game state
 * and economy unchanged, so rearranging letters is up to whoever handles the result.
 */
using System.Collections.Generic;

namespace MidaVel.WordGame.Gamelogic {
    public class PlayShuffleCommand : MoveCommand
    {
        public PlayShuffleCommand()
        {
            AssociatedMove = MoveType.Shuffle;
        }

        public override IEnumerable<MoveResult> Do(GameData gameData, Level level, GameEconomy economy, Move move)
        {
            yield return new MoveResult() { moveResult = MoveResult.MoveResultType.Shuffle };
        }

        public override IEnumerable<Move> GetMoves(GameData gameData, Level level, GameEconomy economy)
        {
            yield return new Move() { moveType = MoveType.Shuffle };
        }
    }
}

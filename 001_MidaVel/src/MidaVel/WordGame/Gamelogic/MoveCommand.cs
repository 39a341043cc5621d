/*
 * Base for move handlers: GetMoves reports which moves are currently possible, and Do applies one
 * and yields its results. Game keys each handler by AssociatedMove, which stays Default unless a
 * subclass sets it.
 */
using System.Collections.Generic;

namespace MidaVel.WordGame.Gamelogic {
    public abstract class MoveCommand
    {
        public abstract IEnumerable<MoveResult> Do(GameData gameState, Level level, GameEconomy economy, Move move);
        public abstract IEnumerable<Move> GetMoves(GameData gameData, Level level, GameEconomy economy);

        private MoveType _associatedMove = MoveType.Default;
        public MoveType AssociatedMove {
            get
            {
                return _associatedMove;
            }
            protected set
            {
                _associatedMove = value;
            }
        }
    }
}

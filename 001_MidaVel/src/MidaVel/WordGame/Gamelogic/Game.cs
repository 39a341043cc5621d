/*
 * Holds one play session: the level, an economy, and a GameData of type T created fresh in the
 * constructor, plus one MoveCommand per MoveType. GetAvailableMoves gathers the moves every
 * command offers. PlayMove routes a move to the command for its moveType, which reads and updates
 * the shared data and economy.
 */
using System.Collections.Generic;
using System.Linq;

namespace MidaVel.WordGame.Gamelogic
{
    [System.Serializable]
    public class Game<T> where T : GameData, new()
    {
        private readonly Dictionary<MoveType, MoveCommand> moves;

        private GameData _gameData;
        public GameData GameData
        {
            get
            {
                return _gameData;
            }
            set
            {
                _gameData = value;
            }
        }

        private Level _level;
        public Level Level
        {
            get
            {
                return _level;
            }
            private set
            {
                _level = value;
            }
        }

        private GameEconomy _economy;
        public GameEconomy GameEconomy
        {
            get
            {
                return _economy;
            }
            private set
            {
                _economy = value;
            }
        }

        public Game(Level level, MoveCommand[] moveCommands, GameEconomy economy)
        {
            _gameData = new T();
            _economy = economy;
            _level = level;
            moves = new Dictionary<MoveType, MoveCommand>();
            // A later command with the same AssociatedMove replaces an earlier one, so at most one
            // command exists per move type.
            foreach (var moveCommand in moveCommands)
            {
                moves[moveCommand.AssociatedMove] = moveCommand;
            }
        }

        public List<Move> GetAvailableMoves()
        {
            var moveList = new List<Move>();
            foreach (var command in moves)
            {
                var newMoves = command.Value.GetMoves(_gameData, _level, _economy);
                // Null or empty results are skipped, and the list follows the dictionary's
                // enumeration order.
                if (newMoves != null && newMoves.Count() > 0)
                {
                    moveList = moveList.Concat(newMoves).ToList();
                }
            }

            return moveList;
        }

        public MoveResult[] PlayMove(Move move)
        {
            // ToArray runs the command's lazy iterator to its end, so state changes made after its
            // yields are applied before PlayMove returns; an unregistered moveType throws
            // KeyNotFoundException.
            return moves[move.moveType].Do(_gameData, _level, _economy, move).ToArray();
        }

    }
}

/*
 * Abstract level that builds a Game<T> bound to itself with the given commands and economy.
 */
namespace MidaVel.WordGame.Gamelogic
{
    public abstract class Level
    {
        protected Level() { }

        public virtual Game<T> CreateGame<T>(MoveCommand[] moves, GameEconomy econModel) where T : GameData, new() {
            return new Game<T>(this, moves, econModel);
        }
    }
}

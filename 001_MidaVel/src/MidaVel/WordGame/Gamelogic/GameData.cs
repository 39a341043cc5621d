/*
 * Abstract base for per-game state that Game<T> creates with new().
 */
namespace MidaVel.WordGame.Gamelogic {
    [System.Serializable]
    public abstract class GameData
    {  
        protected GameData() {}
    }
}

/*
 * Holds the shuffled letters as a single string.
 */
namespace MidaVel.WordGame.Gamelogic
{
    public struct Shuffle
    {        
        public string shuffledWord;
    }
}

/*
 * A played word together with its word index.
 */
namespace MidaVel.WordGame.Gamelogic
{   
    public struct WordPlayed
    {
        public string wordPlayed;
        public int wordIndex;
    }
}

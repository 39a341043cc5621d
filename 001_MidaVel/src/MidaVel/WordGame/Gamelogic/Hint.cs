/*
 * A hint letter, located by a word index and a letter index.
 */
namespace MidaVel.WordGame.Gamelogic
{   
    public struct Hint
    {        
        public int wordIndex;
        public int letterIndex;
        public char hintLetter;
    }
}

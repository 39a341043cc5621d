/*
 * A player move: its type and the word played. A default Move has moveType 0, which matches no
 * named member, since the values are 1 to 3 and 99.
 */
namespace MidaVel.WordGame.Gamelogic
{
    public enum MoveType
    {
        PlayHint = 1,
        PlayWord = 2,
        Shuffle = 3,
        Default = 99
    }

    public struct Move
    {
        public MoveType moveType;
        public string word;        
    }
}

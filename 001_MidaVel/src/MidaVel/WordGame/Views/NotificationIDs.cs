/*
 * Notification names used by the game views. ON_GAME_OVER's value is the same "On Game Over"
 * string that the win-a-chapter cheat dispatches with its end data. If this value changes, that
 * cheat's string must change with it.
 */
namespace MidaVel.WordGame.Views
{
    public static class NotificationIds
    {
        public const string ON_INTERACTION = "On Interaction";
        public const string ON_MOVE_RESULTS = "On move results generated";
        public const string ON_NEW_GAME = "On New Game";
        public const string ON_GAME_OVER = "On Game Over";
        public const string SHUFFLE = "Shuffle";
        public const string GAME_IS_OVER = "Game Is Over";        
        public const string LOCK_GAMEBOARD = "Lock Gameboard";
        public const string ON_LETTER_TOUCHED = "On Letter Touched";
        public const string ON_LETTER_UNTOUCHED = "On Letter Untouched";
    }
}

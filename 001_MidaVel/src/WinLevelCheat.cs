/*
 * Debug cheat under "In Game" that dispatches "On Game Over" for the player's current progress
 * level, with zero moves, hints and seconds.
 */
using UnityEngine;
using MidaVel.Plugin.Backend;

public class WinLevelCheat : Cheat
{
    public override string Category { get {return "In Game";} }
    public override string DisplayName { get {return "Win Level";} }

    public override void Execute()
    {
        Notifications.Instance.Dispatch("On Game Over", new GameController.GameEndData
        {
            hintsUsed = 0,
            levelIndex = BackendAdapter.Instance.GetPlayer().progress,
            movesUsed = 0,
            secondsPlayed = 0,
            wordsInLevel = new string[1],
        });
    }
}

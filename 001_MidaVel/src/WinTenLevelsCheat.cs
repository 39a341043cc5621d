/// <summary>
/// Developer cheat, listed under "In Game", that moves the player to two levels before the next
/// multiple of ten and then fires "On Game Over" as if a level had ended. For example, progress 23
/// has remainder 3, becomes 30, then 28; progress 30 has remainder 0, so it becomes 40, then 38.
/// The end data reports zero hints, moves and seconds, and reads progress from the player again.
/// </summary>
public class WinTenLevelsCheat : Cheat
{
    public override string Category
    {
        get
        {
            return "In Game";
        }
    }
    public override string DisplayName
    {
        get
        {
            return "Win a Chapter";
        }
    }

    public override void Execute()
    {
        int progress = BackendAdapter.Instance.GetPlayer().progress;        
        
        int remainderToTen = progress % 10;

        progress += (10 - remainderToTen);

        progress -= 2;   
        
        MidaVel.Plugin.Backend.Notifications.Instance.DispatchGameEvent(new PVBackendLogic.Events.DebugSetPlayerDataEvent
        {
            key = "progress",
            value = progress,
        });

        GameController.GameEndData e = new GameController.GameEndData
        {   
            hintsUsed = 0,
            levelIndex = BackendAdapter.Instance.GetPlayer().progress,
            movesUsed = 0,
            secondsPlayed = 0,
            wordsInLevel = new string[1]
        };

        MidaVel.Plugin.Backend.Notifications.Instance.Dispatch("On Game Over", e);
    }
}

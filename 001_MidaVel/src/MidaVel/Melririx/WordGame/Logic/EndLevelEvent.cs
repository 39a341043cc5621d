/*
 * A level is completed: progress moves to the next level, the level is the last completed, and the
 * vouchers it earns (VPCalculator with the game settings' rates) are added.
 */
using System.Collections.Generic;
using PVBackendLogic.Events;
using PVBackendLogic.Interfaces;

namespace MidaVel.Melririx.WordGame.Logic
{
    public class EndLevelEvent : IGameEvent
    {
        public int index;
        public string keyword;
        public int hintsUsed;
        public int movesUsed;
        public int wordsInLevel;
        public float secondsSpent;
        public float levelTotalDifficulty;

        public IEnumerable<IPlayerEvent> Execute(IGameEventData data)
        {
            var settings = (GameSettings)data.GetObjectData("gameSettings");
            uint vp = VPCalculator.GetVPEarnedDifficulty(new VPTimeOrMoves
            {
                movesUsed = movesUsed,
                playTime = secondsSpent,
                voucherRateMinutes = settings.vouchersPerMinute,
                voucherRateMoves = settings.vouchersPerTurn,
                voucherRateDifficulty = settings.vouchersPerDifficulty,
                levelMaxDifficulty = levelTotalDifficulty
            });
            return new IPlayerEvent[]
            {
                new SetPlayerDataEvent { key = "progress", value = index + 1 },
                new SetPlayerDataEvent { key = "lastLevelCompleted", value = index },
                new AddPlayerDataEvent { key = "vp", amount = (int)vp }
            };
        }
    }
}

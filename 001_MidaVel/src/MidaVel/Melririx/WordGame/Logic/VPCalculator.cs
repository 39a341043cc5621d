/*
 * The vouchers (VP) a finished level earns. The effort counts by time or by moves, whichever gives
 * fewer (neither idling nor guessing pays), and the level's difficulty caps it.
 */
using System;

namespace MidaVel.Melririx.WordGame.Logic
{
    public static class VPCalculator
    {
        public static uint GetVPEarnedDifficulty(VPTimeOrMoves t)
        {
            float byTime = t.playTime / 60f * t.voucherRateMinutes;
            float byMoves = t.movesUsed * t.voucherRateMoves;
            float byDifficulty = t.levelMaxDifficulty * t.voucherRateDifficulty;
            float vp = Math.Min(Math.Min(byTime, byMoves), byDifficulty);
            return vp > 0 ? (uint)Math.Floor(vp) : 0;
        }
    }
}

/*
 * What a finished level's vouchers are computed from: the moves and seconds used, the game
 * settings' voucher rates, and the level's difficulty.
 */
namespace MidaVel.Melririx.WordGame.Logic
{
    public struct VPTimeOrMoves
    {
        public int movesUsed;
        public float playTime;
        public float voucherRateMinutes;
        public float voucherRateMoves;
        public float voucherRateDifficulty;
        public float levelMaxDifficulty;
    }
}

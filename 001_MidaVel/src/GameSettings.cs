/*
 * The game's rules and numbers, the "gameSettings" resource (Resources/gameSettings.json is the
 * default; the server may send newer ones).
 */
using System.Collections.Generic;

public class GameSettings
{
    /// <summary>Older application versions must update before playing.</summary>
    public string minRequiredVersion;

    /// <summary>Hint prices by the first level (progress + 1) they apply from; each list is indexed by the hints used in the level.</summary>
    public Dictionary<string, int[]> hintCosts = new Dictionary<string, int[]>();
    /// <summary>Coins for finishing a chapter, by the progress + 1 that ends it.</summary>
    public Dictionary<string, int> chapters = new Dictionary<string, int>();
    /// <summary>Levels between star levels.</summary>
    public int starLevelInterval;

    public long timeBetweenSpins;
    public int dailySpinLevelActive;
    public long timeBetweenInvites;
    public int inviteRewardCoins;
    public int interstitialAdsStartIndex;

    public float vouchersPerMinute;
    public float vouchersPerTurn;
    public float vouchersPerDifficulty;
}

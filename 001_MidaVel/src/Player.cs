/*
 * The word game's player, the "player" resource of the data model (Resources/player.json is the
 * default). Only game events change it, through their player events.
 */
using PVBackendLogic;

public class Player : CommonPlayer
{
    /// <summary>The index of the level to play; EndLevelEvent moves it on.</summary>
    public int progress;
    public int lastLevelCompleted;
    /// <summary>The level whose key word is a star word (coins for each letter).</summary>
    public int nextStarLevel;
    /// <summary>Seed of the level order (SaveLevelSeedEvent); 0 until the levels are first shuffled.</summary>
    public int seed;
    /// <summary>The soup (background) of the current chapter.</summary>
    public int currentSoup;
    public string[] levelPacksOwned = new string[0];

    public long dailySpinTimestamp;
    public long inviteTimestamp;

    public bool boughtIapFirstTime;
    public bool hasBoughtAdFree;
    public IapPurchases iapPurchasses = new IapPurchases();

    public bool sound = true;
    public bool music = true;

    public string facebookId;
}

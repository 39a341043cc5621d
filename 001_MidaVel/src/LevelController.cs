/*
 * Builds the level order for a player and resolves a running level index to a concrete level.
 * LevelPack presents starter levels followed by the remaining levels as one indexed sequence.
 * LevelController seeds Unity's random generator from the player's stored seed, loads the owned
 * containers, and builds the packs. If the player's progress has reached the total level count, it
 * merges every level into one shuffled pack; otherwise it builds one sorted pack per container.
 * GetLevel wraps the index and walks the packs in order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using MidaVel.Melririx.WordGame.Logic;
using MidaVel.Plugin.Backend;
using MidaVel.WordGame.Gamelogic;

public class LevelPack
{
    protected WordGameLevel[] levels;
    protected WordGameLevel[] starterLevels;
    public LevelPack(WordGameLevel[] levels, WordGameLevel[] starterLevels)
    {
        this.levels = levels;
        this.starterLevels = starterLevels;
    }

    public int Count(bool includeTutorials = true) {
        return starterLevels != null ? starterLevels.Length + levels.Length : levels.Length;
    }

    /// <summary>
    /// Starter levels come first. Example: with 3 starters, index 1 returns starterLevels[1], and
    /// index 5 returns levels[2].
    /// </summary>
    public WordGameLevel Get(int index, bool includeTutorials = true)
    {
        int offset = 0;
        if (starterLevels != null)
        {
            if (index < starterLevels.Length)
            {
                return starterLevels[index];
            }
            offset = starterLevels.Length;
        }
        return levels[index - offset]; 
    }
}

public class LevelController : MonoBehaviour
{
    protected const int MAX_SEED = 999999999;
    protected const int MIN_SEED = 100000000;
    public bool HasLoaded { get; private set; }

    /// <summary>
    /// Packs in lookup order. Default containers come first because LoadLevelsFromDrive sorts them
    /// ahead of the others.
    /// </summary>
    private List<LevelPack> levelPacks;
    private LevelContainer levelContainer;
    public AnimationCurve difficultyCurve;
    protected int totalLevelCount;

    void OnEnable()
    {
        Notifications.Instance.Register("LoginStatusChanged", OnLoginStatusChanged);
    }

    void OnDisable()
    {
        Notifications.Instance.Unregister("LoginStatusChanged", OnLoginStatusChanged);
    }

    /// <summary>
    /// Only clears the loaded flag, so the next Load call rebuilds the packs for the new player
    /// instead of returning early.
    /// </summary>
    private void OnLoginStatusChanged(object payload)
    {
        HasLoaded = false;
    }

    public void Load(bool ForceShuffle = false)
    {
        if (HasLoaded && !ForceShuffle) return;

        List<LevelContainer> levelContainers = null;
        LevelSorter sorter = new LevelSorter();
        levelPacks = new List<LevelPack>();

        // Seeding has to happen before any shuffling or sorting, because both draw from
        // UnityEngine.Random. With the same seed, the player gets the same level order each time.
        InitRandom(ForceShuffle);
        levelContainers = LoadLevelsFromDrive();
        
        // Must run after LoadLevelsFromDrive, because the comparison uses the totalLevelCount that
        // method sets.
        if (UseShuffledLevels())
        {
            var shuffled = levelContainers.SelectMany(lc => lc.Levels).ToArray();
            // Shuffles by ordering on a random key. The pack gets an empty starter array, so it
            // has no tutorial or graded opening.
            shuffled = shuffled.OrderBy(_ => UnityEngine.Random.Range(0.0f, float.MaxValue)).ToArray();
            levelPacks.Add(new LevelPack(shuffled, new WordGameLevel[0]));
        }
        else
        {
            for (int i = 0; i < levelContainers.Count; i++)
            {               
                levelPacks.Add(sorter.Sort(levelContainers[i]));
            }
        }

        HasLoaded = true;
    }

    List<LevelContainer> LoadLevelsFromDrive()
    {
        LevelLoader loader = new LevelLoader();
        // isDefault containers sort to the front. totalLevelCount counts every level across the
        // owned containers.
        var containers = loader.LoadLevelsFromPath().OrderBy(lc => lc.isDefault ? 0 : 1).ToList();
        totalLevelCount = containers.SelectMany(lc => lc.Levels).Count();
        return containers;
    }

    void InitRandom(bool forceNew = false)
    {
        var seed = 0;
        var player = BackendAdapter.Instance.GetPlayer();

        // A stored seed of 0 means no seed has been saved yet. A new seed in [MIN_SEED, MAX_SEED)
        // is drawn and dispatched as an event to be saved.
        if (player.seed == 0 || forceNew)
        {
            seed = UnityEngine.Random.Range(MIN_SEED, MAX_SEED);
            Notifications.Instance.DispatchGameEvent(new SaveLevelSeedEvent { seed = seed });
        }
        else
        {
            seed = player.seed;
        }
        UnityEngine.Random.InitState(seed);
    }

    public bool UseShuffledLevels()
    {
        Player player = BackendAdapter.Instance.GetPlayer();
        return player.progress >= totalLevelCount;
    }

    public bool MustReshuffle()
    {
        Player player = BackendAdapter.Instance.GetPlayer();
        // True whenever progress is an exact multiple of the total level count, including progress
        // 0. A totalLevelCount of 0 makes the % operation throw DivideByZeroException.
        return player.progress % totalLevelCount == 0;
    }
    public WordGameLevel GetLevel(int levelIndex)
    {
        int sum = 0;
        // The index wraps around the total. Example: packs of 10 and 20 give a total of 30, and
        // index 45 becomes 15; that skips the first pack (sum becomes 10) and returns the second
        // pack's level 5.
        levelIndex %= totalLevelCount;
        for (int i = 0; i < levelPacks.Count(); i++)
        {
            var levelPack = levelPacks[i];
            if (levelIndex < (sum + levelPack.Count()))
            {
                return levelPack.Get(levelIndex - sum);
            }
            sum += levelPack.Count();
        }

        throw new IndexOutOfRangeException("Level select somehow out of range. I don't know how this is possible. How is this possible? Please contact the devs because this is some spooky shit and should not be possible.");
    }
}

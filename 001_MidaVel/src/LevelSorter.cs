/*
 * Turns one level container into a LevelPack. The container's first tutorialLevelCount levels stay
 * in their original order as tutorials. Next come GradedLevels levels chosen to follow the
 * container's difficulty curve. Every other level follows in random order. Both the graded picks
 * and the shuffle draw from UnityEngine.Random, so the result depends on the current seed.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using MidaVel.WordGame.Gamelogic;

public class LevelSorter
{
    protected WordGameLevel[] levels;

    public LevelSorter() {}

    public bool HasBeenInitialized { get { return BackendAdapter.Instance.GetPlayer().seed != 0; } }
    public bool HasLevels { get { return levels != null && levels.GetLength(0) > 0; } }

    public LevelPack Sort(LevelContainer levelContainer) {
        var tutorial = levelContainer.Levels.Where((level, index) => index < levelContainer.tutorialLevelCount).ToArray();
        WordGameLevel[] gradedList = levelContainer.Levels.Except(tutorial).ToArray();
        // The curve is sampled from position tutorialLevelCount onward, so graded picks continue
        // the curve where the tutorials end.
        WordGameLevel[] starters = GetGradedLevels(gradedList, levelContainer.DifficultyCurve, levelContainer.GradedLevels, levelContainer.tutorialLevelCount);
        var remaining = levelContainer.Levels.Except(tutorial).Except(starters).OrderBy(l => UnityEngine.Random.Range(0.0f, float.MaxValue)).ToArray();
        // Tutorials followed by graded picks become the pack's starter series. The shuffled
        // remainder is appended after them.
        var starterSeries = tutorial.Concat(starters).ToArray();
        return new LevelPack(remaining, starterSeries);
    }

    WordGameLevel[] GetGradedLevels(WordGameLevel[] levelList, AnimationCurve curve, int nrOfLevels, int tutorialLevels) {
        var list = new WordGameLevel[nrOfLevels];
        List<WordGameLevel> sameLevels = new List<WordGameLevel>();
        AnimationCurve difficultyCurve = curve;
        var filteredList = levelList.ToList();
        int threshold = 2;
        for (int i = 0; i < nrOfLevels; i++) {
            WordGameLevel newLevel = null;
            // For slot i, the target difficulty is the curve value at i + tutorialLevels.
            float targetDifficulty = difficultyCurve.Evaluate(i + tutorialLevels);
            sameLevels.Clear();
            sameLevels = FindClosestLevels(targetDifficulty, filteredList, threshold);
            // Picks at random among the candidates closest to the target. Removing the pick from
            // filteredList stops any level from filling two slots.
            newLevel = sameLevels[UnityEngine.Random.Range(0, sameLevels.Count)];
            list[i] = newLevel;
            filteredList.Remove(newLevel);
        }
        return list;
    }

    /// <summary>
    /// Gathers levels whose totalDifficulty is within threshold of the target. If none qualify, it
    /// widens the threshold by 1 and searches again. Example: target 5.3 with difficulties 2, 7 and
    /// 9 at threshold 2 yields only the level at 7, since |7 - 5.3| = 1.7.
    /// </summary>
    private List<WordGameLevel> FindClosestLevels(float targetDifficulty, List<WordGameLevel> levels, int threshold) {
        var closeLevels = new List<WordGameLevel>();
        for (int i = 0; i < levels.Count; i++) {
            var delta = Mathf.Abs(levels[i].totalDifficulty - targetDifficulty);
            if (delta <= threshold) {
                closeLevels.Add(levels[i]);
            }
        }

        if (closeLevels.Count > 0) {
            return closeLevels;
        }

        return FindClosestLevels(targetDifficulty, levels, threshold + 1);
    }
}

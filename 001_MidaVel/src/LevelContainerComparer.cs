/*
 * Loads every level container stored under the Resources "levels/" folder, removes levels that
 * repeat another level's word set, and writes each container back out as JSON to the edit folder.
 * Start runs the steps in order: load, compare every ordered pair of containers (including each
 * with itself), then save. Compare removes entries from the second container's Levels array in
 * place, so each later pair sees arrays that earlier pairs have already pruned.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using MidaVel.WordGame.Gamelogic;
using LitJson;

public class LevelContainerComparer : MonoBehaviour
{
    public const string PATH = "levels/";
    public const string EDITED_LEVELS_PATH = "Assets/Resources/levels-edit/";

    public LevelContainerComparer() { }

    void Start() {
        var containers = LoadLevelsFromDrive();
        for (int i = 0; i < containers.Count; i++) {
            for (int j = 0; j < containers.Count; j++) {
                Compare(containers[i], containers[j], i == j);
            }
        }
        Save(containers);
    }

    /// <summary>
    /// When identicalLists is true, lc and lc2 are the same container, and only pairs with j &gt; i
    /// are checked. This keeps the first copy of a duplicate and removes the later ones. Matches
    /// are collected first and removed after both loops finish, so the indices stay valid while the
    /// loops run.
    /// </summary>
    public void Compare(LevelContainer lc, LevelContainer lc2, bool identicalLists) {
        Debug.Log(" ");
        Debug.Log("=======================================");
        Debug.Log(String.Format("Comparing {0} and {1}", lc.name, lc2.name));
        var removableList = new List<WordGameLevel>();
        for (int i = 0; i < lc.Levels.Length; i++) {
            for (int j = 0; j < lc2.Levels.Length; j++) {
                if (identicalLists && j <= i) continue;
                if (LevelsIdentical(lc.Levels[i], lc2.Levels[j])) {
                    string message = string.Format("levels {0} from {1} and {2} from {3} are identical.", i.ToString(), lc.name, j.ToString(), lc2.name);
                    Debug.Log(message);
                    string words = string.Join(" ", lc.Levels[i].words);
                    Debug.Log("Words :" + words);
                    removableList.Add(lc2.Levels[j]);
                }
            }
        }
        Debug.Log("Found " + removableList.Count + " identical levels");
        // Rebuilds lc2.Levels without any entry that List.Contains finds in removableList. A level
        // that matched more than once is still removed only once.
        lc2.Levels = lc2.Levels.Where(l => !removableList.Contains(l)).ToArray();
    }

    /// <summary>
    /// Order-insensitive match: both word arrays are sorted and then compared position by position,
    /// so repeated words must appear the same number of times. Example: {"dog","cat"} and
    /// {"cat","dog"} both sort to {"cat","dog"} and match, while {"cat","cat"} and {"cat","dog"}
    /// differ at index 1.
    /// </summary>
    public bool LevelsIdentical(WordGameLevel levelOne, WordGameLevel levelTwo) {
        if (levelOne.words.Length != levelTwo.words.Length) {
            return false;
        }
        var wordListOne = levelOne.words.OrderBy(wo => wo).ToArray();
        var wordListTwo = levelTwo.words.OrderBy(wo => wo).ToArray();

        for (int i = 0; i < wordListOne.Length; i++) {
            if (wordListOne[i] != wordListTwo[i]) {
                return false;
            }
        }
        return true;
    }

    List<LevelContainer> LoadLevelsFromDrive() {
        var files = Resources.LoadAll<TextAsset>(PATH);
        var lcs = new List<LevelContainer>();
        foreach (TextAsset file in files) {
            var container = JsonMapper.ToObject<LevelContainer>(file.text);
            // The asset file name becomes the container name, and Save uses that name as the
            // output file name.
            container.name = file.name;

            lcs.Add(container);
        }
        return lcs;
    }

    public void Save(List<LevelContainer> containers) {
        foreach (var container in containers) {
            // The path is EDITED_LEVELS_PATH + name + ".json", and WriteAllText replaces any
            // existing file with that name.
            System.IO.File.WriteAllText(EDITED_LEVELS_PATH + container.name + ".json", JsonMapper.ToJson(container));
        }
    }
}

/*
 * Checks the developer cheats and the level file comparer on the shared running game. The cheat
 * test sets progress, listens for game-over notifications and checks the final progress. The file
 * test writes a small level file, lets the comparer run for one frame and reads its output,
 * deleting both files afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MidaVel.Plugin.Backend;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace MidaVel.Tests
{
    /// <summary>The developers' tools: the cheats and the level file check.</summary>
    [Collection("running game")]
    public class ToolTests
    {
        [Fact]
        public void TheCheatsEndTheLevelAndWinAChapter()
        {
            var ends = new List<GameController.GameEndData>();
            NotificationCallback onEnd = p => ends.Add((GameController.GameEndData)p);
            Notifications.Instance.Register("On Game Over", onEnd);
            Notifications.Instance.DispatchGameEvent(new PVBackendLogic.Events.DebugSetPlayerDataEvent { key = "progress", value = 23 });

            // Exactly two game-over events are expected, one for each cheat, even though the
            // second cheat moves progress across several levels.
            new WinLevelCheat().Execute();
            new WinTenLevelsCheat().Execute();
            Notifications.Instance.Unregister("On Game Over", onEnd);

            Assert.Equal(new[] { 23, 28 }, ends.Select(e => e.levelIndex));
            Assert.Equal(28, BackendAdapter.Instance.GetPlayer().progress);
        }

        [Fact]
        public void TheLevelFileCheckRemovesRepeatedLevelsAndWritesTheCleanedFiles()
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", "levels", "check-test.json");
            string written = Path.Combine(LevelContainerComparer.EDITED_LEVELS_PATH, "check-test.json");
            Directory.CreateDirectory(LevelContainerComparer.EDITED_LEVELS_PATH);
            // Level 3 holds the same words as level 1 in another order and is the one expected to
            // go; level 4, whose only word also appears in level 2, stays.
            File.WriteAllText(file, "{\"Levels\":[{\"words\":[\"LUN\",\"NU\"],\"id\":1},{\"words\":[\"LUN\",\"NUL\"],\"id\":2},{\"words\":[\"NU\",\"LUN\"],\"id\":3},{\"words\":[\"NUL\"],\"id\":4}],\"tutorialLevelCount\":0,\"GradedLevels\":0,\"keyframes\":[]}");
            try
            {
                new GameObject("Check").AddComponent<LevelContainerComparer>();
                // One frame is expected to be enough for the comparer to write its output before
                // the file is read.
                Engine.Frame();
                var levels = JObject.Parse(File.ReadAllText(written))["Levels"];
                Assert.Equal(new[] { 1, 2, 4 }, levels.Select(l => (int)l["id"]));
            }
            finally
            {
                // Both input and output are deleted so later runs and other level tests do not
                // pick them up.
                File.Delete(file);
                File.Delete(written);
            }
        }
    }
}

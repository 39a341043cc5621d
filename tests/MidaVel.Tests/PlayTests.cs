/*
 * Plays the game end to end through GameRun, which starts the host process, types the lines (wait,
 * tap, drag, screen) and returns what the host printed. The printed screen dumps are split on
 * their scene headers and read by position, so the order of "screen" lines fixes the indexes used
 * in the asserts. Each check then reads the player the game stored in its data folder. Returning
 * starts from a stored device token and player changes. PlayRulesTests instead works on the game
 * booted in this process.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MidaVel.Tests
{
    /// <summary>Part 2 of shared/JOBS.md, the word game, played through the host.</summary>
    public class PlayTests
    {
        /// <summary>
        /// One string with line breaks, so it reaches the host as four lines.
        /// </summary>
        const string ToTheFirstLevel = "wait 5\ntap CloseButton\ntap PlayButton\nwait 3";

        static GameRun Returning(JObject player)
        {
            var run = new GameRun();
            // The token comes from this run's own server, and the changes are merged onto the
            // player resource before storing.
            run.StorePlayer(run.Server.IssueToken("device-player", "device"), player);
            return run;
        }

        static string Letters(string screen)
        {
            // Turns each letter tile into its sprite letter followed by its position, e.g.
            // "Letter(Clone)#3 [sprite T at 10,20]" becomes "T10,20".
            return string.Join(" ", Regex.Matches(screen, @"Letter\(Clone\)#\d \[sprite (\w) at (\d+,\d+)\]").Select(m => m.Groups[1].Value + m.Groups[2].Value));
        }

        [Fact]
        public void ALevelIsPlayedByDraggingItsWordsAndTheNextOneFollows()
        {
            using var run = new GameRun();
            string screen = run.Play(ToTheFirstLevel, "screen",
                "drag Letter(Clone)#3 Letter(Clone)#2", "wait 1", "screen",
                "drag Letter(Clone)#2 Letter(Clone)#3", "wait 1", "screen", "wait 15",
                "drag Letter(Clone)#1 Letter(Clone)#2 Letter(Clone)#3", "wait 1.5", "screen", "wait 3", "screen",
                "tap NextButton", "wait 3", "screen");
            // Skip(1) drops the output printed before the first screen dump; each remaining
            // element is one screen.
            string[] screens = screen.Split("Game (scene)").Skip(1).ToArray();
            Assert.Contains("\"Bane 1\"", screens[0]);
            Assert.Contains("Letter(Clone)#3 [sprite T", screens[0]);
            Assert.DoesNotContain("WordLetter", screens[1]);
            Assert.Equal(2, Regex.Matches(screens[2], "WordLetter").Count);
            Assert.True(screens[3].Contains("GameFinishedPopup"), screens[3]);
            Assert.Contains("LevelCompletedNotLoggedInPopup", screens[4]);
            // The voucher count shown by the popup must equal the vp stored on the player
            // afterwards.
            string earned = Regex.Match(screens[4], "VouchersEarned  \"(\\d+)\"").Groups[1].Value;
            Assert.Contains("\"Bane 2\"", screens[5]);
            Assert.Contains("Letter(Clone)#1 [sprite S", screens[5]);

            var player = run.StoredPlayer();
            Assert.Equal(1, (int)player["progress"]);
            Assert.True((int)player["vp"] > 0);
            Assert.Equal(player["vp"].ToString(), earned);
        }

        [Fact]
        public void AHintCostsTheSettingsPriceAndWithTooFewCoinsTheShopOpens()
        {
            using var run = Returning(new JObject { ["inventory"] = new JObject { ["coins"] = 25 } });
            string screen = run.Play("wait 3", "tap PlayButton", "wait 3", "tap HintButton", "wait 1", "screen", "tap HintButton", "wait 1", "screen");
            string[] screens = screen.Split("Game (scene)").Skip(1).ToArray();
            // The player had 25 coins and the first hint took 10; the button now shows 20 as the
            // price of the next hint.
            Assert.Contains("Coins [button]  \"15\"", screens[0]);
            Assert.Contains("HintButton [button]  \"20\"", screens[0]);
            Assert.Single(Regex.Matches(screens[0], "WordLetter"));
            // With 15 coins, less than 20, the second tap opens the shop and spends nothing.
            Assert.Contains("IAPPurchasePopup", screens[1]);
            Assert.Contains("Coins [button]  \"15\"", screens[1]);
        }

        [Fact]
        public void ShuffleMovesTheLetters()
        {
            using var run = new GameRun();
            string screen = run.Play(ToTheFirstLevel, "screen", "tap ShuffleButton", "wait 1", "screen");
            string[] screens = screen.Split("Game (scene)").Skip(1).ToArray();
            Assert.NotEqual(Letters(screens[0]), Letters(screens[1]));
            // The positions change, but the sorted letters stay the same, so only the order of the
            // tiles moved.
            Assert.Equal(Letters(screens[0]).Split(' ').Select(l => l[0]).OrderBy(c => c), Letters(screens[1]).Split(' ').Select(l => l[0]).OrderBy(c => c));
        }

        [Fact]
        public void TheStarWordPaysACoinALetter()
        {
            using var run = Returning(new JObject { ["progress"] = 2, ["nextStarLevel"] = 2 });
            string screen = run.Play("wait 3", "tap PlayButton", "wait 3", "screen",
                "drag Letter(Clone)#1 Letter(Clone)#2 Letter(Clone)#3 Letter(Clone)#4", "wait 3", "screen");
            string[] screens = screen.Split("Game (scene)").Skip(1).ToArray();
            Assert.Contains("\"Bane 3\"", screens[0]);
            // The four-letter star word adds 4 coins to the 200 that a new player's coins widget
            // shows.
            Assert.Contains("Coins [button]  \"204\"", screens[1]);
        }

        [Fact]
        public void TheLastLevelOfAChapterPaysItsCoinsAndMovesTheSoupOn()
        {
            using var run = Returning(new JObject { ["progress"] = 8, ["seed"] = 123456789, ["inventory"] = new JObject { ["coins"] = 1000 } });
            // Fourteen hint taps complete level 9 with the fixed seed; the coins are kept high so
            // that no hint opens the shop.
            var lines = new[] { "wait 3", "tap PlayButton", "wait 3" }.Concat(Enumerable.Repeat("tap HintButton", 14)).Concat(new[] { "wait 5", "tap NextButton", "wait 1", "screen", "wait 2", "tap NextButton", "wait 3", "screen" });
            string screen = run.Play(lines.ToArray());
            Assert.Contains("ChapterFinishedPopup", screen);
            Assert.Contains("\"+50\"", screen);
            // Level 10 has to be shown after the chapter popup.
            Assert.Contains("\"Bane 10\"", screen.Split("ChapterFinishedPopup").Last());
            Assert.Equal(9, (int)run.StoredPlayer()["progress"]);
        }

        [Fact]
        public void TheCoinsWidgetShowsTheCoinsAndOpensTheShop()
        {
            using var run = new GameRun();
            string screen = run.Play(ToTheFirstLevel, "screen", "tap Coins", "wait 1", "screen");
            Assert.Contains("Coins [button]  \"200\"", screen);
            Assert.Contains("IAPPurchasePopup", screen.Split("Game (scene)").Last());
        }

        [Fact]
        public void PauseContinuesSwitchesSoundAndQuitsToTheStartScreenFromWherePlayWorksAgain()
        {
            using var run = new GameRun();
            string screen = run.Play(ToTheFirstLevel, "tap PauseButton", "wait 1", "screen", "tap SoundButton", "tap ContinueButton", "wait 1", "screen",
                "tap PauseButton", "tap QuitButton", "wait 3", "screen", "tap PlayButton", "wait 3", "drag Letter(Clone)#2 Letter(Clone)#3", "wait 1", "screen");
            // This split is on any scene header, so screens[2] is the start screen reached by
            // Quit.
            string[] screens = screen.Split("(scene)\n").Skip(1).ToArray();
            Assert.Contains("PausePopup", screens[0]);
            Assert.DoesNotContain("PausePopup", screens[1]);
            Assert.Contains("PlayButton", screens[2]);
            Assert.DoesNotContain("PausePopup", screens[2]);
            Assert.Equal(2, Regex.Matches(screens[3], "WordLetter").Count);
            // The sound switch tapped in the pause popup is saved on the stored player.
            Assert.False((bool)run.StoredPlayer()["sound"]);
        }
    }

    /// <summary>The start of a game and the transitions, on the game booted in this process.</summary>
    [Collection("running game")]
    public class PlayRulesTests
    {
        [Fact]
        public void PlayTappedTwiceQuicklyStartsOneGame()
        {
            int starts = 0;
            MidaVel.Plugin.Backend.NotificationCallback onStart = p => starts++;
            MidaVel.Plugin.Backend.Notifications.Instance.Register("Request Start Game", onStart);
            try
            {
                // The second tap follows at once, without the clock moving, so only one game start
                // request may arrive.
                Assert.True(UnityEngine.Engine.Tap("PlayButton"));
                UnityEngine.Engine.Tap("PlayButton");
                UnityEngine.Engine.RunUntil(() => starts > 0, 10);
                UnityEngine.Engine.Run(3);
                Assert.Equal(1, starts);
            }
            finally
            {
                MidaVel.Plugin.Backend.Notifications.Instance.Unregister("Request Start Game", onStart);
                // Back to the splash scene, waiting for StartGame, so the next check in the
                // collection begins on the start screen.
                LoadManager.Instance.GetScene("Splash", null);
                UnityEngine.Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType<StartGame>() != null, 10);
            }
        }

        [Fact]
        public void AFullTransitionFadesOutAndEndsShowingTheSceneAgain()
        {
            bool faded = false, ended = false;
            Transition.Instance.StartTransition(0.2f, () => faded = true, () => ended = true);
            UnityEngine.Engine.Run(1.5f);
            // The private material is read through reflection, since its _Transition value shows
            // how far the fade has gone.
            var material = (UnityEngine.Material)typeof(Transition).GetField("shaderMat", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(Transition.Instance);

            Assert.True(faded && ended);
            // Once both callbacks have run the value is 1, which the name of this check reads as
            // the scene showing again.
            Assert.Equal(1f, material.GetFloat("_Transition"));
        }
    }
}

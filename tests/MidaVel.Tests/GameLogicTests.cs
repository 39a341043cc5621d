/*
 * Checks the word-game rules on games built from a bare word list with the prototype move commands
 * and economy: playing words, hints, and the voucher count. It then checks what the game events,
 * sent through Notifications as the game sends them, do to the shared player's progress, coins and
 * vouchers. A few checks cover the economy on its own, a solution row view, and the speed of an
 * input action.
 */
using System.Linq;
using MidaVel.Melririx.WordGame.Logic;
using MidaVel.Plugin.Backend;
using MidaVel.WordGame.Gamelogic;
using MidaVel.WordGame.Gamelogic.Tests;
using PVBackendLogic.Events;
using Xunit;
using static MidaVel.WordGame.Gamelogic.MoveResult;

namespace MidaVel.Tests
{
    /// <summary>The rules the word game rests on: moves, hints, vouchers and what each event does to the player.</summary>
    [Collection("running game")]
    public class GameLogicTests
    {
        /// <summary>
        /// Builds a level from just the words, in the given order, and a game with the prototype
        /// commands and economy.
        /// </summary>
        static Game<WordGameData> NewGame(params string[] words)
        {
            var level = new WordGameLevel { words = words };
            return level.CreateGame<WordGameData>(PrototypeLevel.PrototypeMoveCommands, PrototypeLevel.Economy);
        }

        /// <summary>
        /// Plays one word move and keeps only the result types, in the order the game returns them.
        /// </summary>
        static MoveResultType[] Play(Game<WordGameData> game, string word)
        {
            return game.PlayMove(new Move { moveType = MoveType.PlayWord, word = word }).Select(r => r.moveResult).ToArray();
        }

        [Fact]
        public void AWordOfTheLevelIsPlayedOnceAndTheLastOneWinsTheGame()
        {
            var game = NewGame("HUND", "HUN", "DU");
            Assert.Equal(new[] { MoveResultType.PlayedWord }, Play(game, "HUN"));
            Assert.Equal(new[] { MoveResultType.FailedWord }, Play(game, "HUN"));
            // Matching is case-sensitive, and a word that is not in the level fails as well.
            Assert.Equal(new[] { MoveResultType.FailedWord }, Play(game, "hund"));
            Assert.Equal(new[] { MoveResultType.FailedWord }, Play(game, "UND"));
            Assert.Equal(new[] { MoveResultType.PlayedWord }, Play(game, "DU"));
            Assert.Equal(new[] { MoveResultType.PlayedWord, MoveResultType.WonGame }, Play(game, "HUND"));
            // Six moves are counted: the failed attempts count as moves too.
            Assert.Equal(6, ((WordGameData)game.GameData).movesUsed);
        }

        [Fact]
        public void HintsRevealTheShortestUnfoundWordAndItsLastLetterPlaysIt()
        {
            var game = NewGame("HUND", "HUN", "DU");
            Play(game, "DU");
            var hint = new Move { moveType = MoveType.PlayHint };

            // With DU found, four hints reveal H, H, U, U, going back and forth between word 1
            // (HUN) and word 2 (HUND).
            var hints = Enumerable.Range(0, 4).Select(i => game.PlayMove(hint).Single()).ToArray();
            Assert.All(hints, h => Assert.Equal(MoveResultType.ShowHint, h.moveResult));
            Assert.Equal("HHUU", new string(hints.Select(h => h.hint.hintLetter).ToArray()));
            Assert.Equal(new[] { 1, 2, 1, 2 }, hints.Select(h => h.hint.wordIndex));

            // HUN already shows H and U, so the fifth hint would reveal its last letter, and that
            // plays the word instead of showing a hint.
            var played = game.PlayMove(hint).Single();
            Assert.Equal(MoveResultType.PlayedWord, played.moveResult);
            Assert.Equal("HUN", played.wordPlayed.wordPlayed);
        }

        [Fact]
        public void VouchersCountTheSmallerOfTimeAndMovesCappedByDifficulty()
        {
            var t = new VPTimeOrMoves { movesUsed = 4, playTime = 60, voucherRateMinutes = 10, voucherRateMoves = 1, voucherRateDifficulty = 1, levelMaxDifficulty = 5.5f };
            // First case: 4 moves at one voucher a move is the smaller count, so 4.
            Assert.Equal(4u, VPCalculator.GetVPEarnedDifficulty(t));
            t.playTime = 12;
            // Cutting playTime to 12 drops the time count below the 4 moves, giving 2.
            Assert.Equal(2u, VPCalculator.GetVPEarnedDifficulty(t));
            t.movesUsed = 40; t.playTime = 600;
            // With both counts large, the result is capped at 5 by levelMaxDifficulty 5.5.
            Assert.Equal(5u, VPCalculator.GetVPEarnedDifficulty(t));
        }

        /// <summary>
        /// Read anew on each use, so a check always sees the shared player's current state.
        /// </summary>
        static Player Player => BackendAdapter.Instance.GetPlayer();

        static void Send(PVBackendLogic.Interfaces.IGameEvent evt) => Notifications.Instance.DispatchGameEvent(evt);

        [Fact]
        public void HintPricesFollowTheProgressAndTheUsesInTheLevel()
        {
            Send(new DebugSetPlayerDataEvent { key = "progress", value = 4 });
            int coins = Player.inventory.GetCount("coins");
            Send(new UseHintEvent { uses = 0 });
            Send(new UseHintEvent { uses = 5 });
            // At progress 4 a first hint (uses 0) costs 10 and a later one (uses 5) costs 30.
            Assert.Equal(coins - 10 - 30, Player.inventory.GetCount("coins"));

            Send(new DebugSetPlayerDataEvent { key = "progress", value = 19 });
            Send(new UseHintEvent { uses = 1 });
            // At progress 19 a second hint costs 40, so 80 coins are gone in all.
            Assert.Equal(coins - 40 - 40, Player.inventory.GetCount("coins"));
        }

        [Fact]
        public void LevelAndChapterEndsAndStarWordsChangeThePlayer()
        {
            Send(new DebugSetPlayerDataEvent { key = "progress", value = 7 });
            int coins = Player.inventory.GetCount("coins");
            int vp = Player.vp;

            Send(new EndLevelEvent { index = 7, movesUsed = 3, secondsSpent = 60, levelTotalDifficulty = 6 });
            Assert.Equal(8, Player.progress);
            Assert.Equal(7, Player.lastLevelCompleted);
            // Ending level 7 moves progress to 8 and adds 3 vouchers for 3 moves in 60 seconds.
            Assert.Equal(vp + 3, Player.vp);

            Send(new StarWordCompletedEvent { wordLength = 4 });
            Send(new EndChapterEvent { newSoupValue = 2, coinAddition = 50 });
            // A four-letter star word pays 4 coins, and the chapter end pays its 50, so the total
            // is 54.
            Assert.Equal(coins + 54, Player.inventory.GetCount("coins"));
            Assert.Equal(13, Player.nextStarLevel);
            Assert.Equal(2, Player.currentSoup);
        }

        [Fact]
        public void HintsInOneGameAreAffordableOnlyWithTheCoinsNotYetSpent()
        {
            var inventory = new Inventory();
            inventory.UpdateInventoryItem("coins", 30, false);
            var economy = new GameEconomy(inventory, PrototypeLevel.PriceList);
            // The two hints use up all 30 coins, so a hint is priced at 15 in PriceList, and the
            // economy refuses a third.
            economy.ConsumeItem(PlayHintCommand.HINT);
            economy.ConsumeItem(PlayHintCommand.HINT);
            Assert.Equal(0f, economy.GetCurrency("coins"));
            Assert.False(economy.CanAffordItem(PlayHintCommand.HINT));
        }

        [Fact]
        public void ARowShowsItsLettersOneByOneOrAllAtOnce()
        {
            var letter = new UnityEngine.GameObject("Letter");
            var box = new UnityEngine.GameObject("Box");
            var row = new UnityEngine.GameObject("Row").AddComponent<MidaVel.WordGame.Views.SolutionWordView>();
            row.Init("KAT", letter, box);
            // Showing letter 1 of "KAT" activates only that letter's object.
            row.AddLetter(1);
            Assert.Equal(new[] { false, true, false }, row.letters.Select(l => l.activeSelf));
            row.AddWord();
            Assert.All(row.letters, l => Assert.True(l.activeSelf));
            foreach (var o in new[] { letter, box, row.gameObject })
                UnityEngine.Object.Destroy(o);
        }

        [Fact]
        public void AReleaseInTheFrameOfTheLastPointHasSpeedZeroNotNaN()
        {
            var action = new MidaVel.GameTemplate.Interaction.InputAction(MidaVel.GameTemplate.Interaction.InputType.Mouse);
            action.points.AddRange(new[] { UnityEngine.Vector3.zero, UnityEngine.Vector3.right, UnityEngine.Vector3.right });
            // The last two points share the time 1.5, so the final interval is zero, and the speed
            // must come out as 0 rather than NaN.
            action.timestamps.AddRange(new[] { 1f, 1.5f, 1.5f });
            Assert.Equal(0f, action.GetSpeed());
        }
    }
}

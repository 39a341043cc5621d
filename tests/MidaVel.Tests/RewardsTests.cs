/*
 * Tests for the daily spin wheel and the invite-friends reward. RewardsTests gives each test its
 * own GameRun, drives it with scripted commands such as "wait", "tap", "screen", "pause" and
 * "resume", and then checks the returned screen dumps, the run's log and the stored player JSON.
 * RewardRulesTests belongs to the "running game" collection, so its tests share the one game
 * booted in this process and call into it directly through Notifications, reflection and Engine.
 * Because that game's state carries over from one test to the next, settings and callbacks changed
 * there are put back in finally blocks.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using MidaVel.Plugin.Backend;
using Newtonsoft.Json.Linq;
using PVBackendLogic.Events;
using UnityEngine;
using Xunit;

namespace MidaVel.Tests
{
    /// <summary>Part 6 of shared/JOBS.md, the rewards: the daily spin and inviting friends, played through the host.</summary>
    public class RewardsTests
    {
        /// <summary>
        /// Saves the given player JSON under a token issued for "device-player" with login type
        /// "device", so the run starts with that player already stored.
        /// </summary>
        static GameRun Returning(JObject player)
        {
            var run = new GameRun();
            run.StorePlayer(run.Server.IssueToken("device-player", "device"), player);
            return run;
        }

        [Fact]
        public void TheDailySpinOnTheStartScreenPaysTheWheelsCoinsAndCountsDown()
        {
            // Progress 3 is the level the spin button needs: at progress 2 the rule test below
            // finds it locked behind a level message.
            using var run = Returning(new JObject { ["progress"] = 3 });
            // The output holds every "screen" dump in a row, and each dump contains "Splash
            // (scene)", so splitting on that marker and skipping the text before the first one
            // leaves one entry per dump.
            string screen = run.Play("wait 3", "screen", "tap DailySpinButton", "wait 1", "screen", "tap SpinButton", "wait 8", "screen");
            string[] screens = screen.Split("Splash (scene)").Skip(1).ToArray();
            Assert.Contains("DailySpinButton [button]  \"Drej hjulet!\"", screens[0]);
            Assert.Contains("DailySpinPopup", screens[1]);
            Assert.DoesNotContain("DailySpinPopup", screens[2]);
            // The next spin is one interval away (86400 s, as the rule test's 23:58:20 shows), so
            // only a few seconds after spinning the clock reads 24:00:00 or 23:59:xx, which is why
            // the hour may be 23 or 24.
            Assert.Matches("DailySpinButton \\[button, not interactable\\]  \"2[34]:\\d\\d:\\d\\d\"", screens[2]);

            int coins = (int)run.StoredPlayer()["inventory"]["coins"];
            // A player stored without coins starts with 200, so the win is the balance minus 200
            // and must be one of the wheel's amounts.
            Assert.Contains(coins - 200, new[] { 10, 25, 50, 100 });
            Assert.Contains("Coins [button]  \"" + coins + "\"", screens[2]);
            Assert.True((long)run.StoredPlayer()["dailySpinTimestamp"] > 0);
            Assert.Contains("Push notification ONESIGNAL_TEMPLATE_ID", run.Log);
        }

        [Fact]
        public void ADueDailySpinOpensByItselfInTheGame()
        {
            // With progress 3 and no spin timestamp stored, the spin is due as soon as the game
            // scene opens.
            using var run = Returning(new JObject { ["progress"] = 3 });
            string screen = run.Play("wait 3", "tap PlayButton", "wait 3", "screen");
            // Only the dump after the last "Game (scene)" marker is checked, so the popup must be
            // open once the level has loaded.
            Assert.Contains("DailySpinPopup", screen.Split("Game (scene)").Last());
        }

        [Fact]
        public void InvitingFriendsSharesTheLinkAndComingBackPaysTheInviteCoins()
        {
            using var run = new GameRun();
            // The first start plays the intro for 5 seconds and then shows a popup that
            // CloseButton dismisses. Pause and resume stand for leaving the app to share and
            // coming back, and the invite coins are paid on the return.
            string screen = run.Play("wait 5", "tap CloseButton", "tap InviteButton", "wait 1", "screen",
                "tap InviteFriendsButton", "pause", "resume", "wait 3", "screen");
            string[] screens = screen.Split("Splash (scene)").Skip(1).ToArray();
            Assert.Contains("InviteFriendsButton [button]  \"Inviter og få 50 mønter\"", screens[0]);
            Assert.Contains("Shared: Jeg spiller Ordsuppe", run.Log);
            Assert.Contains("https://play.google.com/store/apps/details?id=com.example.wordgame", run.Log);
            // 200 starting coins plus the 50 promised on the button makes 250. After inviting, the
            // button text no longer offers coins.
            Assert.Contains("Coins [button]  \"250\"", screens[1]);
            Assert.Contains("InviteFriendsButton [button]  \"Inviter venner\"", screens[1]);
            Assert.Equal(250, (int)run.StoredPlayer()["inventory"]["coins"]);
            Assert.True((long)run.StoredPlayer()["inviteTimestamp"] > 0);
        }

        [Fact]
        public void TimesShowAsPaddedClocks()
        {
            // 3725 s is 1 h 2 min 5 s. 360000 s is 100 h, so the hours field is not limited to two
            // digits.
            Assert.Equal("01:02:05", TimeConverter.ConvertSecondsToHHMMSS(3725));
            Assert.Equal("100:00:00", TimeConverter.ConvertSecondsToHHMMSS(360000));
            // Exactly 3600 s still prints as minutes and seconds ("60:00"); at 3601 s the format
            // switches to hours and minutes, and the leftover second is dropped.
            Assert.Equal("60:00", TimeConverter.ConvertSecondsToHHMMorMMSS(3600));
            Assert.Equal("01:00", TimeConverter.ConvertSecondsToHHMMorMMSS(3601));
        }

        /// <summary>
        /// Minimal IWeighted item, used only to feed WeightedRandomization.
        /// </summary>
        class Weighted : IWeighted
        {
            public int Weight { get; set; }
        }

        [Fact]
        public void AWeightedPickFollowsTheWeights()
        {
            // The weights total 4, so about 3000 of 4000 picks should land on the first item; the
            // 2800–3200 range leaves room for randomness.
            var items = new List<Weighted> { new Weighted { Weight = 3 }, new Weighted { Weight = 0 }, new Weighted { Weight = 1 } };
            var picks = Enumerable.Range(0, 4000).Select(i => items.IndexOf(WeightedRandomization.Choose(items))).ToList();
            Assert.InRange(picks.Count(i => i == 0), 2800, 3200);
            // An item with weight 0 is never chosen, and an empty list gives null.
            Assert.Equal(0, picks.Count(i => i == 1));
            Assert.Null(WeightedRandomization.Choose(new List<Weighted>()));
        }
    }

    /// <summary>The rules the rewards rest on, on the game booted in this process.</summary>
    [Collection("running game")]
    public class RewardRulesTests
    {
        /// <summary>
        /// Read again on every access, so each value comes from the live player.
        /// </summary>
        static Player Player => BackendAdapter.Instance.GetPlayer();

        static void Send(PVBackendLogic.Interfaces.IGameEvent evt) => Notifications.Instance.DispatchGameEvent(evt);

        [Fact]
        public void TheWheelPaysTheRewardUnderItsFinalAngle()
        {
            // The prefab is loaded from Resources but not instantiated. Passing true also finds
            // the controller on inactive children, and the private ActivateReward is called
            // through reflection with a final angle.
            var wheel = Resources.Load<GameObject>("Popups/DailySpinPopup").GetComponentInChildren<DailySpinController>(true);
            var activate = typeof(DailySpinController).GetMethod("ActivateReward", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            // Slots of 45 degrees from the offset of 22.5; below the offset is the last slot.
            var angles = new[] { 45f, 90f, 135f, 180f, 225f, 270f, 315f, 350f, 10f };
            // Select runs lazily: each angle is played only when ToArray enumerates it, in order,
            // and the coin balance is read before and after each play.
            var paid = angles.Select(a =>
            {
                int coins = Player.inventory.GetCount("coins");
                activate.Invoke(wheel, new object[] { a });
                return Player.inventory.GetCount("coins") - coins;
            });
            // Traced slots: 45 pays 10, 90 pays 25, 180 pays 50, and 350 falls in the 337.5–360
            // slot, which pays 100. The angle 10, being below 22.5, counts as that same last slot
            // and also pays 100.
            Assert.Equal(new[] { 10, 25, 10, 50, 10, 25, 10, 100, 100 }, paid.ToArray());
            // The spin time is stored on BaseEvent's seconds clock, within the last 5 seconds.
            Assert.InRange(Player.dailySpinTimestamp, BaseEvent.GetTime - 5, BaseEvent.GetTime);
        }

        [Fact]
        public void TheDailySpinButtonWaitsForTheLevelThenCountsDownToTheNextSpin()
        {
            // Looks up the button in the scene already booted, not in a prefab.
            var button = Object.FindObjectOfType<DailySpinButton>();
            var text = button.transform.Find("Countdown").GetComponent<TMPro.TextMeshProUGUI>();
            long now = BaseEvent.GetTime;

            Send(new DebugSetPlayerDataEvent { key = "progress", value = 2 });
            // The button refreshes its state on the TimerTick notification, using the time it
            // carries.
            Notifications.Instance.Dispatch("TimerTick", now);
            Assert.Equal("Klar bane 5!", text.text);
            Assert.False(button.GetComponent<UnityEngine.UI.Button>().interactable);

            Send(new DebugSetPlayerDataEvent { key = "progress", value = 3 });
            Send(new DebugSetPlayerDataEvent { key = "dailySpinTimestamp", value = now - 100 });
            Notifications.Instance.Dispatch("TimerTick", now);
            // With the last spin 100 s ago and an 86400 s interval, 86300 s remain, which prints
            // as 23:58:20.
            Assert.Equal("23:58:20", text.text);
            Assert.False(button.GetComponent<UnityEngine.UI.Button>().interactable);
            Assert.True(text.gameObject.activeSelf);

            // 86301 s after "now", the last spin was 86401 s ago, one second past the interval, so
            // the button unlocks and the countdown hides.
            Notifications.Instance.Dispatch("TimerTick", now + 86301);
            Assert.True(button.GetComponent<UnityEngine.UI.Button>().interactable);
            Assert.False(text.gameObject.activeSelf);
        }

        [Fact]
        public void TheInviteRewardPaysItsCoinsAndMovesTheNextOneOn()
        {
            int coins = Player.inventory.GetCount("coins");
            // The event's timestamp is stored exactly as given, and 50 coins are added.
            Send(new InviteRewardEvent { timestamp = 1234 });
            Assert.Equal(1234, Player.inviteTimestamp);
            Assert.Equal(coins + 50, Player.inventory.GetCount("coins"));
        }

        [Fact]
        public void TheWheelSpinsOnceTheSettingsIntervalHasPassed()
        {
            // The settings object is changed in place, so the original interval is saved here and
            // restored in finally, keeping other tests in the shared game unaffected.
            var settings = BackendAdapter.Instance.GetGameSettings();
            long interval = settings.timeBetweenSpins;
            int spins = 0;
            NotificationCallback onSpin = p => spins++;
            Notifications.Instance.Register("Daily Spin Button Clicked", onSpin);
            try
            {
                // With a 3600 s interval and the last spin 7200 s ago, the spin is due.
                settings.timeBetweenSpins = 3600;
                Send(new DebugSetPlayerDataEvent { key = "dailySpinTimestamp", value = BaseEvent.GetTime - 7200 });
                Notifications.Instance.Dispatch("OpenPopup", new MidaVel.PopupMediator.OpenPopupParameters { PopupName = "DailySpinPopup" });
                Engine.Run(1);
                Assert.True(Engine.Tap("DailySpinPopup/SpinButton"));
                // Twelve seconds lets the wheel finish and the popup close before the asserts.
                Engine.Run(12);
            }
            finally
            {
                Notifications.Instance.Unregister("Daily Spin Button Clicked", onSpin);
                settings.timeBetweenSpins = interval;
            }
            // A single tap must produce exactly one click notification, and the popup must have
            // closed by itself.
            Assert.Equal(1, spins);
            Assert.DoesNotContain("DailySpinPopup", Engine.Screen());
        }
    }
}

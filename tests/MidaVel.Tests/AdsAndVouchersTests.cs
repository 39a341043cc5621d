/*
 * Checks ads and vouchers in two ways. AdsAndVouchersTests plays whole sessions through GameRun,
 * then reads the printed screens, split at each game-scene header by Screens, and the player the
 * game saved. AdsAndVouchersRulesTests works inside the running engine, calling the ad services,
 * the voucher feed and the popups directly and moving time and taps with Engine.Run, Engine.Tap
 * and Engine.Screen. Its xUnit collection keeps it from running in parallel with other classes in
 * the same collection. Those tests share game-wide objects such as Notifications.Instance and the
 * ad services, so most of them remove the listeners, console writer or objects they added before
 * ending.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using MidaVel.Plugin.Backend;
using MidaVel.PopupMediator;
using Newtonsoft.Json.Linq;
using PVAdService;
using PVBackendLogic.Events;
using SolleTo;
using UnityEngine;
using Xunit;

namespace MidaVel.Tests
{
    /// <summary>Part 7 of shared/JOBS.md, ads and vouchers, played through the host.</summary>
    public class AdsAndVouchersTests
    {
        static GameRun Returning(string type, JObject player)
        {
            // Returns an undisposed GameRun whose player-1 token is of the given type, such as
            // email or device, with the given saved player; callers dispose it with using.
            var run = new GameRun();
            run.StorePlayer(run.Server.IssueToken("player-1", type), player);
            return run;
        }

        static string[] Screens(string output)
        {
            // Text before the first "Game (scene)" is dropped and each later header starts a new
            // item, so "a Game (scene) b Game (scene) c" gives " b " and " c"; a dump without that
            // header is joined onto the one before.
            return output.Split("Game (scene)").Skip(1).ToArray();
        }

        // The sixth level (past gameSettings.interstitialAdsStartIndex 5), won with hints.
        static string[] PlayTheSixthLevel(GameRun run, bool adFree, params string[] then)
        {
            // A device player with progress 5 opens on the sixth level. The seed is fixed, the
            // 1000 coins pay for the twenty hint taps, and adFree decides whether an interstitial
            // may follow.
            run.StorePlayer(run.Server.IssueToken("player-1", "device"), new JObject
            {
                ["progress"] = 5, ["seed"] = 123456789, ["hasBoughtAdFree"] = adFree, ["inventory"] = new JObject { ["coins"] = 1000 }
            });
            var lines = new[] { "wait 3", "tap PlayButton", "wait 3" }.Concat(Enumerable.Repeat("tap HintButton", 20)).Concat(new[] { "wait 5", "screen" });
            // Item 0 is the screen after the win; the screens printed by the then steps follow it.
            return Screens(run.Play(lines.Concat(then).ToArray()));
        }

        [Fact]
        public void PastTheStartIndexTheInterstitialPlaysBetweenLevelsAndTheCardAsksAGuestToSignUp()
        {
            using var run = new GameRun();
            // Screens: 0 is the card after the win, 1 is after VoucherButton, 2 is after closing
            // and NextButton, and 3 is five seconds later.
            string[] screens = PlayTheSixthLevel(run, false, "tap VoucherButton", "wait 1", "screen", "tap CloseButton", "tap NextButton", "wait 1", "screen", "wait 5", "screen");

            Assert.Contains("LevelCompletedNotLoggedInPopup", screens[0]);
            Assert.Matches("HeaderImage \\[image https://vouchers.example/images/\\d.png\\]\\s+Title  \"(Cinema ticket|Gift card 100 kr|Weekend for two)\"", screens[0]);
            Assert.Contains("CantAfford", screens[0]);
            // The voucher button on a guest's card must bring up the sign-up popup exactly once.
            Assert.Single(Regex.Matches(screens[1], "PreSignupPopup"));
            // Next plays the interstitial over Bane 7; five seconds later it and the card are
            // gone, leaving Bane 7.
            Assert.Contains("InterstitialAd", screens[2]);
            Assert.Contains("\"Bane 7\"", screens[2]);
            Assert.DoesNotContain("InterstitialAd", screens[3]);
            Assert.DoesNotContain("LevelCompleted", screens[3]);
            Assert.Contains("\"Bane 7\"", screens[3]);
        }

        [Fact]
        public void APlayerWhoBoughtNoAdsGoesOnWithoutOne()
        {
            using var run = new GameRun();
            string[] screens = PlayTheSixthLevel(run, true, "tap NextButton", "wait 1", "screen");

            // With hasBoughtAdFree the next level opens with no interstitial, and none is even
            // registered in the log.
            Assert.Contains("\"Bane 7\"", screens[1]);
            Assert.DoesNotContain("InterstitialAd", screens[1]);
            Assert.DoesNotContain("RegisterEvents interstitial ad", run.Log);
        }

        [Fact]
        public void AWatchedVideoDoublesTheVouchersAndOneClosedEarlyPaysNothing()
        {
            using var run = Returning("email", new JObject());
            // An e-mail player plays the first level. Screens: 0 is the card, 1 is after the first
            // WatchVideoButton, 2 is after closing that video, 3 is five seconds into a second
            // video, and 4 is after VoucherButton.
            string[] screens = Screens(run.Play("wait 3", "tap PlayButton", "wait 3",
                "drag Letter(Clone)#2 Letter(Clone)#3", "wait 15", "drag Letter(Clone)#1 Letter(Clone)#2 Letter(Clone)#3", "wait 4", "screen",
                "tap WatchVideoButton", "wait 1", "screen", "tap CloseButton", "wait 1", "screen",
                "tap WatchVideoButton", "wait 5", "screen", "tap VoucherButton", "wait 1", "screen"));

            // The points shown on the card for the level. With 40 earned, closing the video early
            // leaves 40, while the full video makes 80, which is also saved on the player as vp.
            string earned = Regex.Match(screens[0], "VoucherPoints  \"(\\d+)\"").Groups[1].Value;
            Assert.NotEqual("0", earned);
            Assert.Contains("WatchVideoButton", screens[0]);
            Assert.Contains("MelririxAdsPopup", screens[1]);
            Assert.DoesNotContain("MelririxAdsPopup", screens[2]);
            Assert.Contains("VoucherPoints  \"" + earned + "\"", screens[2]);
            Assert.Contains("VoucherPoints  \"" + 2 * int.Parse(earned) + "\"", screens[3]);
            Assert.DoesNotContain("WatchVideoButton", screens[3]);
            Assert.Equal(2 * int.Parse(earned), (int)run.StoredPlayer()["vp"]);
            Assert.Contains("WebViewPopup", screens[4]);
            // Exactly one webview is opened for the voucher page, whose id is a single digit.
            Assert.Single(Regex.Matches(run.Log, "Opening webview with url: https://www.voucher-portal.example/voucher/\\?id=\\d&"));
        }

        [Fact]
        public void AVoucherWithoutAnEnglishTitleStillShowsOnTheLevelCompletedCard()
        {
            using var run = Returning("email", new JObject());
            // Sets each voucher's first detail to language "da" before play; the logged-in card
            // must still show a price made of digits and commas.
            lock (run.Server.Vouchers)
                run.Server.Vouchers.ForEach(v => v.details[0].language = "da");
            string[] screens = Screens(run.Play("wait 3", "tap PlayButton", "wait 3",
                "drag Letter(Clone)#2 Letter(Clone)#3", "drag Letter(Clone)#1 Letter(Clone)#2 Letter(Clone)#3", "wait 4", "screen"));

            Assert.Contains("LevelCompletedLoggedInPopup", screens[0]);
            Assert.Matches("AdPrice  \"[\\d,]+\"", screens[0]);
        }
    }

    /// <summary>The ad services, the voucher feed and the voucher popups in the running game.</summary>
    [Collection("running game")]
    public class AdsAndVouchersRulesTests
    {
        /// <summary>
        /// Records each callback as its kind followed by the format, for example "watched
        /// RewardedVideo", so the tests can compare the order of calls.
        /// </summary>
        sealed class Listener : IPlayCallback, IRequestCallback
        {
            public readonly List<string> Calls = new List<string>();
            public void OnAdWatched(AdFormat format) { Calls.Add("watched " + format); }
            public void OnAdClosed(AdFormat format) { Calls.Add("closed " + format); }
            public void OnAdWatchStarted(AdFormat format) { Calls.Add("started " + format); }
            public void OnAdAvailable(AdFormat format) { Calls.Add("available " + format); }
            public void OnAdNotAvailable(AdFormat format) { Calls.Add("not available " + format); }
        }

        static void SetPlayer(string key, int value)
        {
            // Sets one field of the saved player through the game's debug event, since these tests
            // have no GameRun to store a player.
            Notifications.Instance.DispatchGameEvent(new DebugSetPlayerDataEvent { key = key, value = value });
        }

        [Fact]
        public void AHouseVideoWatchedToItsEndIsRememberedAndNotOfferedAgain()
        {
            // The house video service is used through both interfaces, and its watched list is
            // cleared first so videos seen in earlier tests don't count.
            IAdService service = AdService.MelririxService;
            var house = (IMelririxAdsImplementation)service;
            house.ClearAllWatchedMelririxVideos();
            var listener = new Listener();
            service.RegisterPlayerCallback(listener);
            var urls = new List<string>();
            try
            {
                // The first play is closed early with CloseButton; every play then gets four
                // seconds of running.
                for (int i = 0; i < 3; i++)
                {
                    service.PlayAd(AdFormat.MelririxVideoAd);
                    urls.Add(UnityEngine.Object.FindObjectOfType<MelririxAdsPopup>().ViewObject.Url);
                    if (i == 0) Engine.Tap("MelririxAdsPopup/CloseButton");
                    Engine.Run(4);
                }
            }
            finally
            {
                service.UnregisterPlayerCallback(listener);
            }

            // The video closed early comes back, while the one watched to the end is not offered
            // again. After the third play HasAd reports none left, until the watched list is
            // cleared.
            Assert.Equal(urls[0], urls[1]);
            Assert.NotEqual(urls[1], urls[2]);
            Assert.True(house.HasVideoBeenSeen(urls[2]));
            Assert.Equal(new[] { "started", "closed", "started", "watched", "closed", "started", "watched", "closed" },
                listener.Calls.Select(c => c.Split(' ')[0]));
            Assert.False(service.HasAd(AdFormat.MelririxVideoAd));
            Assert.False(UnityEngine.Object.FindObjectOfType<MelririxAdsPopup>() != null);
            house.ClearAllWatchedMelririxVideos();
            Assert.True(service.HasAd(AdFormat.MelririxVideoAd));
            Assert.False(service.HasAd(AdFormat.RewardedVideo));
        }

        [Fact]
        public void AdmobHasAnAdOfAFormatOnceLoadedAndTellsItsListenersHowItPlayed()
        {
            // A new controller with one listener on both load and play callbacks; each Register
            // returns the controller, so the calls chain.
            var admob = new AdmobController();
            var listener = new Listener();
            admob.RegisterRequestCallback(listener).RegisterPlayerCallback(listener);
            Assert.False(admob.HasAd(AdFormat.Interstitial));
            admob.RequestAd(AdFormat.Interstitial);
            admob.RequestAd(AdFormat.RewardedVideo);
            Engine.Run(1);
            // Only the requested formats are available after a second of running.
            Assert.True(admob.HasAd(AdFormat.Interstitial));
            Assert.True(admob.HasAd(AdFormat.RewardedVideo));
            Assert.False(admob.HasAd(AdFormat.Banner));
            Assert.False(admob.HasAd(AdFormat.MelririxVideoAd));

            admob.PlayAd(AdFormat.Interstitial);
            Engine.Run(1);
            Assert.Contains("InterstitialAd", Engine.Screen());
            Engine.Tap("CloseAdButton");
            Engine.Run(0.5f);
            // A played interstitial is used up once closed.
            Assert.False(admob.HasAd(AdFormat.Interstitial));
            // The first rewarded video is closed after a second, so no watched call follows. It
            // must be requested again before the second play, which runs six seconds and ends with
            // watched, then closed.
            admob.PlayAd(AdFormat.RewardedVideo);
            Engine.Run(1);
            Engine.Tap("CloseAdButton");
            Engine.Run(0.5f);
            admob.RequestAd(AdFormat.RewardedVideo);
            Engine.Run(1);
            admob.PlayAd(AdFormat.RewardedVideo);
            Engine.Run(6);
            admob.UnregisterPlayerCallback(listener);
            admob.UnregisterRequestCallback(listener);

            Assert.Equal(new[] { "available Interstitial", "available RewardedVideo", "started Interstitial", "closed Interstitial",
                "started RewardedVideo", "started RewardedVideo", "closed RewardedVideo",
                "available RewardedVideo", "started RewardedVideo", "started RewardedVideo", "watched RewardedVideo", "closed RewardedVideo" }, listener.Calls);
            Assert.DoesNotContain("RewardedVideoAd", Engine.Screen());
        }

        [Fact]
        public void TheVouchersNearestThePlayersPointsComeFirstAndAWatchedVideoAddsTheLevelsVouchersAgain()
        {
            // With 400 points, the nearest prices are 500 (100 away) and 150 (250 away). 2500 is
            // 2100 away and comes only when five are asked for, and asking for five still gives
            // three.
            SetPlayer("vp", 400);
            VoucherAdService feed = VoucherAdService.Instance;
            Engine.Run(2);
            Assert.Equal(new[] { 500, 150 }, VoucherAdService.GetCloseVouchers(2).Select(v => v.price));
            Assert.Equal(new[] { 500, 150, 2500 }, VoucherAdService.GetCloseVouchers(5).Select(v => v.price));

            // The double-voucher event adds vouchersEarned to the player's points: 400 + 7 = 407.
            Notifications.Instance.DispatchGameEvent(new DoubleVoucherAdWatchedEvent { vouchersEarned = 7 });
            Assert.Equal(407, BackendAdapter.Instance.GetPlayer().vp);
            // The feed is destroyed so it is not left in the running game for later tests.
            UnityEngine.Object.Destroy(feed.gameObject);
        }

        [Fact]
        public void TheVoucherPopupOpensByNameCountsThePointsAndOpensItsPages()
        {
            SetPlayer("vp", 234);
            var pages = new List<string>();
            // Records, through the OpenPopup notification, the URL of each popup opened with a
            // WebViewPopupVO.
            NotificationCallback onOpen = p => { if (((OpenPopupParameters)p).ViewObject is WebViewPopupVO) pages.Add(((WebViewPopupVO)((OpenPopupParameters)p).ViewObject).Url); };
            Notifications.Instance.Register("OpenPopup", onOpen);
            var output = new StringWriter();
            TextWriter console = Console.Out;
            try
            {
                PopupUtility.OpenPopup(PopupNames.VoucherPopup, new VoucherPopupVO { Player = BackendAdapter.Instance.GetPlayer() });
                Engine.Run(4);
                Assert.Contains("VoucherPoints  \"234\"", Engine.Screen());
                Engine.Tap("VoucherPopup/AccountButton");
                Engine.Tap("VoucherPopup/VouchersButton");
                // Console output is captured only around LinkButton, whose OpenURL line is checked
                // below; the finally block restores the console and removes the listener even when
                // an assert fails.
                Console.SetOut(output);
                Engine.Tap("VoucherPopup/LinkButton");
                Console.SetOut(console);
                Engine.Tap("VoucherPopup/CloseButton");
                Engine.Run(0.5f);
            }
            finally
            {
                Console.SetOut(console);
                Notifications.Instance.Unregister("OpenPopup", onOpen);
            }

            // AccountButton and VouchersButton each open a webview, login first and then
            // voucher-shop; LinkButton adds none and writes its OpenURL line instead.
            Assert.Equal(2, pages.Count);
            Assert.Contains("/login/", pages[0]);
            Assert.Contains("/voucher-shop/", pages[1]);
            Assert.Contains("OpenURL https://www.voucher-portal.example", output.ToString());
            Assert.DoesNotContain("VoucherPopup", Engine.Screen());
        }

        // Hands its place over to the next listener when told the ad is there or was watched.
        sealed class HandingOver : IPlayCallback, IRequestCallback
        {
            readonly AdmobController admob;
            readonly Listener next;
            public HandingOver(AdmobController admob, Listener next) { this.admob = admob; this.next = next; }
            /// <summary>
            /// Changes the registered listeners from inside a callback, while the controller is
            /// still handing out that notification.
            /// </summary>
            public void OnAdWatched(AdFormat format) { admob.UnregisterPlayerCallback(this); admob.RegisterPlayerCallback(next); }
            public void OnAdClosed(AdFormat format) { }
            public void OnAdWatchStarted(AdFormat format) { }
            public void OnAdAvailable(AdFormat format) { admob.UnregisterRequestCallback(this); admob.RegisterRequestCallback(next); }
            public void OnAdNotAvailable(AdFormat format) { }
        }

        [Fact]
        public void AListenerChangingTheListenersInItsCallbackLeavesTheOthersToHearTheLoadAndTheReward()
        {
            var admob = new AdmobController();
            var other = new Listener();
            var next = new Listener();
            var handing = new HandingOver(admob, next);
            // handing is registered first on both lists, and it swaps itself for next on the first
            // load and on the reward.
            admob.RegisterRequestCallback(handing).RegisterRequestCallback(other);
            admob.RegisterPlayerCallback(handing).RegisterPlayerCallback(other);
            try
            {
                admob.RequestAd(AdFormat.Interstitial);
                Engine.Run(1);
                admob.RequestAd(AdFormat.RewardedVideo);
                Engine.Run(1);
                admob.PlayAd(AdFormat.RewardedVideo);
                Engine.Run(6);
            }
            finally
            {
                foreach (var listener in new IPlayCallback[] { handing, other, next }) admob.UnregisterPlayerCallback(listener);
                foreach (var listener in new IRequestCallback[] { handing, other, next }) admob.UnregisterRequestCallback(listener);
            }

            // Despite those changes during callbacks, other must still hear the interstitial load
            // and the reward, and next, added after the first load, must hear the rewarded video
            // load.
            Assert.Contains("available Interstitial", other.Calls);
            Assert.Contains("watched RewardedVideo", other.Calls);
            Assert.Contains("available RewardedVideo", next.Calls);
        }

        [Fact]
        public void AVideoThatFailsToLoadEndsOnceAsNotWatched()
        {
            var popup = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Popups/MelririxAdsPopup"));
            popup.SetActive(true);
            var ends = new List<bool>();
            // An empty URL is played; the end callback must be called exactly once, with false.
            popup.GetComponentInChildren<PVVideoPlayer>().Play("", ends.Add);
            Engine.Run(6);
            UnityEngine.Object.Destroy(popup);

            Assert.Equal(new[] { false }, ends);
        }

        [Fact]
        public void TheAdmobDebugViewWritesALoggedAdEventIntoItsTextFields()
        {
            var view = new GameObject("AdmobDebugView");
            // As in Unity, components of an inactive object get no Awake or OnEnable, so the view
            // stays inactive until its private textFields array is set by reflection.
            view.SetActive(false);
            var debugView = view.AddComponent<AdmobDebugView>();
            var lines = new[] { new GameObject("Line1").AddComponent<UnityEngine.UI.Text>(), new GameObject("Line2").AddComponent<UnityEngine.UI.Text>() };
            typeof(AdmobDebugView).GetField("textFields", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(debugView, lines);
            var events = new GameObject("AdmobDebugEvents");
            events.SetActive(false);
            view.SetActive(true);
            // The handler is called directly with no sender; a tenth of a second of running
            // follows before the first line's text is checked.
            events.AddComponent<AdmobDebugEvents>().HandleOnAdLoadedInterstitial(null, EventArgs.Empty);
            Engine.Run(0.1f);
            UnityEngine.Object.Destroy(events);
            foreach (var line in lines) UnityEngine.Object.Destroy(line.gameObject);

            Assert.Equal("interstitial Loaded", lines[0].text);
        }
    }
}

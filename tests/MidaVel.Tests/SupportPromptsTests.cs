/*
 * Exercises the review and push prompts, the support form, helpdesk answers, Adjust event
 * tracking, leaderboard ordering and promo codes. PromptTests boots a new GameRun for each case,
 * seeded with a stored player at a chosen progress, and drives it with scripted commands; it
 * splits the collected screen dumps on the scene header to check each snapshot in turn.
 * SupportAnalyticsTests instead works on one RunningGame shared through the "running game"
 * collection, so each case counts only what it adds, such as tickets or tracked events. Cases that
 * register notification handlers or set FakeStore.Paid undo these before finishing, because later
 * tests share the same game.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using com.adjust.sdk;
using MidaVel.IAP;
using MidaVel.Interface;
using MidaVel.Plugin;
using MidaVel.Plugin.Backend;
using MidaVel.Plugin.ZenDesk;
using MidaVel.Server;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace MidaVel.Tests
{
    /// <summary>Part 8 of shared/JOBS.md played through the host: the review and push prompts.</summary>
    public class PromptTests
    {
        /// <summary>
        /// Builds a run whose server already holds a player at the given progress, stored under a
        /// token issued for a device login, so prompts tied to that progress appear after boot.
        /// </summary>
        static GameRun AtProgress(int progress)
        {
            var run = new GameRun();
            run.StorePlayer(run.Server.IssueToken("device-player", "device"), new JObject { ["progress"] = progress });
            return run;
        }

        /// <summary>
        /// Reads the saved preferences as raw text so tests can match exact key and value
        /// fragments.
        /// </summary>
        static string Prefs(GameRun run) => File.ReadAllText(Path.Combine(run.DataFolder, "prefs.json"));

        [Fact]
        public void AtProgress25HighStarsOpenTheStoreAndLowStarsSendTheReviewTextAsATicket()
        {
            using var run = AtProgress(25);
            // Quits to the menu and starts the level again, so each later prompt is checked on a
            // fresh entry into the game scene.
            const string Again = "tap PauseButton\ntap QuitButton\nwait 3\ntap PlayButton\nwait 3";
            string screen = run.Play("wait 3", "tap PlayButton", "wait 3", "screen", "tap Star5", "wait 1", "screen", Again,
                "tap Star2", "wait 0.5", "screen", "wait 1", "type Email ann@example", "type Name Ann", "type Message Too hard", "screen",
                "type Email ann@example.com", "tap SendButton", "wait 1", "screen", Again, "tap RemindButton", "wait 1", "screen");
            // Skip(1) drops the text before the first scene header, so screens[0] is the first
            // "screen" dump; the six screen commands give indices 0 to 5.
            string[] screens = screen.Split("Game (scene)").Skip(1).ToArray();
            Assert.Contains("ReviewPopup", screens[0]);
            Assert.Contains("OpenURL https://play.google.com/store/apps/details?id=com.example.wordgame", screen);
            Assert.DoesNotContain("ReviewPopup", screens[1]);
            // screens[2] is taken half a second after the two-star tap and must not show the text
            // popup yet; screens[3], a second later, must show it.
            Assert.DoesNotContain("ReviewTextPopup", screens[2]);
            Assert.Contains("ReviewTextPopup", screens[3]);
            // The email typed at this point has no domain suffix, so the send button stays hidden
            // until the full address is typed.
            Assert.DoesNotContain("SendButton", screens[3]);
            // screens[4] follows the send and screens[5] follows the remind tap after another
            // replay; neither may show any review popup.
            Assert.DoesNotContain("Review", screens[4]);
            Assert.DoesNotContain("Review", screens[5]);
            // Only the low rating's text becomes a ticket, and the full email is expected in the
            // server ticket's Authorization field.
            Ticket ticket = Assert.Single(run.Server.Tickets);
            Assert.Equal("Too hard", ticket.Body);
            Assert.Equal("ann@example.com", ticket.Authorization);
        }

        [Fact]
        public void AtProgress1AcceptingThePushPromptGivesOneSignalTheConsentAndDecliningDoesNot()
        {
            // Each branch uses its own run so the choice saved by accepting cannot affect the
            // decline case.
            using (var run = AtProgress(1))
            {
                string screen = run.Play("wait 3", "tap PlayButton", "wait 3", "screen", "tap AcceptButton", "wait 1", "screen");
                Assert.Contains("PushNotificationsPromptPopup", screen.Split("Game (scene)")[1]);
                Assert.DoesNotContain("PushNotificationsPromptPopup", screen.Split("Game (scene)")[2]);
                Assert.Contains("OneSignal: user consent given", run.Log);
                Assert.Contains("OneSignal started", run.Log);
                // A stored 1 records acceptance; the decline branch expects 0.
                Assert.Contains("\"PVPlugin.PushNotifications\": 1", Prefs(run));
            }
            using (var run = AtProgress(1))
            {
                run.Play("wait 3", "tap PlayButton", "wait 3", "tap DeclineButton", "wait 1");
                Assert.DoesNotContain("OneSignal: user consent", run.Log);
                Assert.DoesNotContain("OneSignal started", run.Log);
                Assert.Contains("\"PVPlugin.PushNotifications\": 0", Prefs(run));
            }
        }
    }

    /// <summary>Part 8 of shared/JOBS.md on the game booted in this process: support, analytics, server calls.</summary>
    [Collection("running game")]
    public class SupportAnalyticsTests
    {
        /// <summary>
        /// Booted once for the whole collection, so changes made here stay visible to later tests.
        /// </summary>
        readonly RunningGame game;

        public SupportAnalyticsTests(RunningGame game)
        {
            this.game = game;
        }

        [Fact]
        public void TheSupportFormShowsSubmitOnlyWhenValidAndSendsTheTicketWithDeviceAndPlayerFields()
        {
            PopupUtility.OpenPopup("SettingsPopup");
            Engine.Run(0.1f);
            Assert.True(Engine.Tap("SettingsPopup/Buttons/SupportButton"));
            Engine.Run(0.5f);
            // The submit button stays absent while fields are empty or the email is invalid.
            Assert.DoesNotContain("SubmitButton [button]", Engine.Screen());
            Engine.Type("ZendeskPopup/Name", "Ann");
            Engine.Type("ZendeskPopup/Message", "The hint costs too much");
            // Each entry fails the email check in a different way: no @, no domain suffix, a
            // doubled @, and a space.
            foreach (string wrong in new[] { "ann", "ann@example", "ann@@example.com", "ann example@example.com" })
            {
                Engine.Type("ZendeskPopup/Email", wrong);
                Assert.DoesNotContain("SubmitButton [button]", Engine.Screen());
            }
            Engine.Type("ZendeskPopup/Email", "ann@example.com");
            Assert.Contains("SubmitButton [button]", Engine.Screen());

            // Counted first because the shared server keeps tickets from earlier tests.
            int before = game.Server.Tickets.Count;
            Assert.True(Engine.Tap("ZendeskPopup/SubmitButton"));
            // The form is expected to close once the ticket is sent, with a limit of 10 on the
            // wait.
            Assert.True(Engine.RunUntil(() => !Engine.Screen().Contains("ZendeskPopup"), 10));
            PopupUtility.ClosePopup("SettingsPopup");
            Ticket ticket = game.Server.Tickets.Skip(before).Single();
            Assert.Equal("Suppedas Support Ticket " + Application.version, ticket.Subject);
            Assert.Equal(("Ann", "ann@example.com", "The hint costs too much"), (ticket.Name, ticket.Email, ticket.Body));
            // Device and player details travel in one custom field of the JSON body, not in the
            // message text.
            var field = JObject.Parse(ticket.Json)["request"]["custom_fields"].Single();
            Assert.Equal(114101521692, (long)field["id"]);
            Assert.Contains("Device ID:" + IdentityBackend.Instance.DeviceID, (string)field["value"]);
            Assert.Contains("Player ID:" + IdentityBackend.Instance.UserToken.Id, (string)field["value"]);
            Assert.Contains("Levels played: " + BackendAdapter.Instance.GetPlayer().progress + "\nLevel Seed: " + BackendAdapter.Instance.GetPlayer().seed, (string)field["value"]);
        }

        [Fact]
        public void TheHelpdeskAnswerDecidesTheControllersCallback()
        {
            var popup = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Popups/ZendeskPopup"));
            popup.SetActive(true);
            var zendesk = popup.GetComponent<ZenDeskController>();
            var answers = new List<(bool, long, string)>();
            ZenDeskTicket ticket = zendesk.GetTicket(typeof(SuppedasTicket), "Bo", "bo@example.com", "Hi");
            zendesk.Send(ticket, (ok, code, data) => answers.Add((ok, code, data)));
            zendesk.Init("https://" + StandInServer.HelpdeskHost + "/api/v2/unknown.json");
            zendesk.Send(ticket, (ok, code, data) => answers.Add((ok, code, data)));
            Assert.True(Engine.RunUntil(() => answers.Count == 2, 10));
            UnityEngine.Object.Destroy(popup);
            Assert.Contains((true, 201L), answers.Select(a => (a.Item1, a.Item2)));
            Assert.Contains((false, 404L), answers.Select(a => (a.Item1, a.Item2)));
            Assert.StartsWith("ERROR: HTTP=404", answers.Single(a => !a.Item1).Item3);
        }

        /// <summary>
        /// Returns the tokens of events Adjust recorded during act plus half a second of engine
        /// time, ignoring events from earlier tests.
        /// </summary>
        static List<string> Tracked(Action act)
        {
            int before = Adjust.TrackedEvents.Count;
            act();
            Engine.Run(0.5f);
            return Adjust.TrackedEvents.Skip(before).Select(e => e.eventToken).ToList();
        }

        [Fact]
        public void AdjustTracksMilestonesSignupsAndPurchases()
        {
            Assert.True(GameAnalyticsSDK.GameAnalytics.Initialized);
            Action<int> progress = p => Notifications.Instance.DispatchGameEvent(new PVBackendLogic.Events.DebugSetPlayerDataEvent { key = "progress", value = p });
            // Stepping progress through 9, 10 and 11 must produce the level-10 token exactly once.
            Assert.Equal(new[] { "ADJUST_TOKEN_LEVEL_10" }, Tracked(() => { progress(9); progress(10); progress(11); }));
            Assert.Equal(new[] { "ADJUST_TOKEN_CREATE_NEW_USER", "ADJUST_TOKEN_LOGGED_IN" }, Tracked(() =>
            {
                // Dispatches the closed-wizard notification once for every authentication method;
                // two tokens are expected in total.
                foreach (AuthenticationMethod m in Enum.GetValues(typeof(AuthenticationMethod)))
                    Notifications.Instance.Dispatch("SignupWizardClosed", m);
            }));

            // Clears the first-purchase flag on the shared player so the first-time event can fire
            // again.
            Notifications.Instance.DispatchGameEvent(new PVBackendLogic.Events.DebugSetPlayerDataEvent { key = "boughtIapFirstTime", value = false });
            // Set for the purchases below and cleared in finally so later tests on the shared game
            // see it off.
            FakeStore.Paid = true;
            try
            {
                Assert.Equal(new[] { "ADJUST_TOKEN_IAP_FIRST_TIME", "ADJUST_TOKEN_IAP_COUNT", "ADJUST_TOKEN_IAP_REVENUE", "ADJUST_TOKEN_REMOVE_ADS" },
                    Tracked(() => UnityIAPPurchaser.Instance.BuyProduct(PVIAPProducts.ProductType.RemoveAds)));
                // Of the four tokens tracked, the revenue event is second to last, just before the
                // remove-ads token.
                AdjustEvent revenue = Adjust.TrackedEvents[Adjust.TrackedEvents.Count - 2];
                Assert.Equal((10.0, "DKK"), (revenue.revenue.Value, revenue.currency));
                Assert.Equal(UnityIAPPurchaser.Instance.GetProduct(PVIAPProducts.IdFromType(PVIAPProducts.ProductType.RemoveAds)).transactionID, revenue.transactionId);
                Assert.True(BackendAdapter.Instance.GetPlayer().boughtIapFirstTime);
                Assert.True(BackendAdapter.Instance.GetPlayer().hasBoughtAdFree);

                // The first purchase set the first-time flag, so this purchase is expected to
                // track no first-time event.
                Assert.Equal(new[] { "ADJUST_TOKEN_IAP_COUNT", "ADJUST_TOKEN_IAP_REVENUE", "ADJUST_TOKEN_DIAMONDS_TIER_1" },
                    Tracked(() => UnityIAPPurchaser.Instance.BuyProduct(PVIAPProducts.ProductType.DiamondsTier1)));
            }
            finally
            {
                FakeStore.Paid = false;
            }
        }

        [Fact]
        public void TheLeaderboardGivesTheServersScoresHighestFirst()
        {
            // fb4 has the highest score but is not requested, so it must not appear; the three
            // requested scores must come back highest first.
            game.Server.LeaderboardScores["7"] = new System.Collections.Concurrent.ConcurrentDictionary<string, int>(
                new Dictionary<string, int> { ["fb1"] = 40, ["fb2"] = 125, ["fb3"] = 9, ["fb4"] = 300 });
            LeaderboardProxy.Score[] scores = null;
            // GetScores is a coroutine, so it needs a MonoBehaviour to run on; its callback fills
            // scores.
            BackendAdapter.Instance.StartCoroutine(LeaderboardProxy.GetScores(7, new[] { "fb1", "fb2", "fb3" }, s => scores = s));
            Assert.True(Engine.RunUntil(() => scores != null, 10));
            Assert.Equal(new[] { "fb2:125", "fb1:40", "fb3:9" }, scores.Select(s => s.facebookID + ":" + s.score));
        }

        [Fact]
        public void APromoCodeTheServerKnowsIsAcceptedAnUnknownOneRefusedAndASyncFollowsLater()
        {
            game.Server.PromoCodes["SUPPE"] = null;
            var promo = new GameObject("Promo").AddComponent<PromoCodeBackend>();
            var answers = new Dictionary<string, (bool, long)>();
            foreach (string code in new[] { "SUPPE", "UKENDT" })
                promo.PutJSON(StandInServer.PromoCodeUrl, promo.GenerateDataJson(code), (ok, status, data) => answers[code] = (ok, status));
            Assert.True(Engine.RunUntil(() => answers.Count == 2, 10));
            Assert.Equal((true, 200L), answers["SUPPE"]);
            Assert.Equal((false, 404L), answers["UKENDT"]);
            // Takes the last matching request because earlier tests may have sent the same code.
            PromoCodeRequest accepted = game.Server.PromoCodeRequests.Last(r => r.Code == "SUPPE");
            Assert.Equal((5, IdentityBackend.Instance.UserToken.Id), (accepted.ApplicationId, accepted.UserId));

            float forcedAt = -1;
            // Records game time when ForceSync fires; a 2-second delay is accepted anywhere from
            // 1.9 to 2.3 to allow for frame steps.
            NotificationCallback onSync = p => forcedAt = Time.time;
            Notifications.Instance.Register("ForceSync", onSync);
            float start = Time.time;
            promo.ForceSyncDelayed(2);
            Engine.RunUntil(() => forcedAt >= 0, 5);
            // Removed so the handler does not linger on the shared notifications.
            Notifications.Instance.Unregister("ForceSync", onSync);
            UnityEngine.Object.Destroy(promo.gameObject);
            Assert.InRange(forcedAt - start, 1.9f, 2.3f);
        }
    }
}

/*
 * Start-up tests: the intro video on a first start and not on a second, skipping it by a tap, a
 * blocking minimum version, a server that is down, outdated terms, an expired token, events going
 * to the server and back, and error logs sent as events. Each test uses its own GameRun and sets
 * up the server or the stored player before calling Play. Later Play calls on the same run start
 * again from the saved data.
 */
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MidaVel.Tests
{
    /// <summary>Part 1 of shared/JOBS.md, the start, played through the host.</summary>
    public class StartTests
    {
        [Fact]
        public void FirstStartPlaysTheIntroThenShowsTheStartScreenAndTheSecondGoesStraightThere()
        {
            using var run = new GameRun();
            string first = run.Play("wait 5", "screen");
            Assert.Contains("Video ended, user watched to end", run.Log);
            Assert.Contains("Splash (scene)", first);
            Assert.Contains("PlayButton [button]", first);
            Assert.Contains("SettingsButton [button]", first);
            // The first start also shows the pre-signup popup over the start screen.
            Assert.Contains("PreSignupPopup", first);

            // The second Play starts from the data saved by the first, so the intro video must not
            // be prepared again.
            string second = run.Play("wait 2", "screen");
            Assert.DoesNotContain("Video was prepared", run.Log);
            Assert.Contains("PlayButton [button]", second);
        }

        [Fact]
        public void TheIntroVideoIsSkippedByATap()
        {
            using var run = new GameRun();
            // Tapping the video half a second in must reach the start screen without the video
            // being watched to its end.
            string screen = run.Play("wait 0.5", "tap Video", "wait 1", "screen");
            Assert.Contains("Splash (scene)", screen);
            Assert.DoesNotContain("user watched to end", run.Log);
        }

        [Fact]
        public void AMinimumVersionAboveTheGamesBlocksTheGameWithAMessage()
        {
            using var run = new GameRun();
            // The game's version is 1.0.0, as the settings screen shows, so a required 2.0.0
            // blocks the start before the splash scene.
            run.Server.Resources["gameSettings"] = "{\"minRequiredVersion\":\"2.0.0\"}";
            string screen = run.Play("wait 5", "screen");
            Assert.Contains("MessagePopup", screen);
            Assert.Contains("ny opdatering", screen);
            Assert.DoesNotContain("Splash (scene)", screen);
        }

        [Fact]
        public void AFailedDeviceLoginShowsTheServerProblemMessage()
        {
            using var run = new GameRun();
            // The server is disposed before the start, so the device login cannot reach it.
            run.Server.Dispose();
            string screen = run.Play("wait 3", "screen");
            Assert.Contains("problem med vores server", screen);
        }

        [Fact]
        public void AnAccountWithOutdatedTermsOpensTheSignupAtTheTermsStep()
        {
            using var run = new GameRun();
            run.StorePlayer(run.Server.IssueToken("user-1", "email"));
            run.Server.Consents["user-1"] = new System.Collections.Generic.List<MidaVel.Server.Consent>
            {
                new MidaVel.Server.Consent { legal_package_id = 13, policy = 1, terms_conditions = 0, consent_form = 1, application_id = 6 }
            };
            string screen = run.Play("wait 3", "screen");
            Assert.Contains("SignupPopup", screen);
            Assert.True(screen.Contains("UpdatedConsent"), screen);
            Assert.DoesNotContain("PreSignupPopup", screen);
        }

        [Fact]
        public void AnExpiredTokenIsReplacedByANewDeviceIdentity()
        {
            using var run = new GameRun();
            // A negative lifetime issues a token that is already expired. The lifetime is set back
            // so the replacement token is valid.
            run.Server.TokenLifetime = System.TimeSpan.FromSeconds(-10);
            string expired = run.Server.IssueToken("user-1", "email");
            run.Server.TokenLifetime = System.TimeSpan.FromHours(1);
            run.StorePlayer(expired);
            run.Play("wait 3");
            Assert.Contains("TokenExpired", run.Log);
            string stored = (string)JObject.Parse(File.ReadAllText(Path.Combine(run.DataFolder, "prefs.json")))["JalviVik.AuthToken"];
            // The expired email token was replaced in the saved prefs by a device token without a
            // PV user.
            Assert.NotEqual(expired, stored);
            Assert.False(MidaVel.Plugin.Backend.UserToken.Create(stored).HasPVUser);
        }

        [Fact]
        public void GameEventsReachTheServerAndItsReturnEventsChangeThePlayer()
        {
            using var run = new GameRun();
            run.Play("wait 5");
            // The device login created exactly one user, and the level seed event was sent under
            // that user.
            string user = run.Server.ReceivedEvents.Keys.Single();
            Assert.Contains(run.Server.ReceivedEvents[user], e => JObject.Parse(e)["name"].ToString() == "SaveLevelSeedEvent");

            run.Server.ReturnEvents[user] = new System.Collections.Generic.List<string>
            {
                "{\"name\":\"AddPlayerDataEvent\",\"v\":1,\"key\":\"inventory.coins\",\"amount\":100}",
                "{\"name\":\"SetPlayerDataEvent\",\"v\":1,\"key\":\"v\",\"value\":1}",
            };
            // Pause and resume trigger a sync that delivers the queued events: 200 + 100 = 300
            // coins, and "v" is set to 1.
            run.Play("pause", "resume", "wait 2");
            var player = run.StoredPlayer();
            Assert.Equal(300, (int)player["inventory"]["coins"]);
            Assert.Equal(1, (int)player["v"]);
        }

        [Fact]
        public void ErrorsLoggedOutsideTheEditorAreSentAsLogEvents()
        {
            using var run = new GameRun();
            // The failing sync status during the first start makes the game log an error. Once the
            // status is cleared, the sync on resume carries it as a LogEvent.
            run.Server.SyncStatus = 418;
            run.Play("wait 5");
            run.Server.SyncStatus = null;
            run.Play("pause", "resume", "wait 2");
            string user = run.Server.ReceivedEvents.Keys.Single();
            Assert.Contains(run.Server.ReceivedEvents[user], e => JObject.Parse(e)["name"].ToString() == "LogEvent");
        }
    }
}

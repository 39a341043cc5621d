using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MidaVel.Tests
{
    /// <summary>Part 7 of shared/JOBS.md, ads and vouchers, played through the host.</summary>
    public class AdsAndVouchersTests
    {
        static GameRun Returning(string type, JObject player)
        {
            var run = new GameRun();
            run.StorePlayer(run.Server.IssueToken("player-1", type), player);
            return run;
        }

        static string[] Screens(string output)
        {
            return output.Split("Game (scene)").Skip(1).ToArray();
        }

        [Fact]
        public void PastTheStartIndexTheInterstitialPlaysBetweenLevelsAndTheCardAsksAGuestToSignUp()
        {
            using var run = Returning("device", new JObject { ["progress"] = 5, ["inventory"] = new JObject { ["coins"] = 1000 } });
            var lines = new[] { "wait 3", "tap PlayButton", "wait 3" }.Concat(Enumerable.Repeat("tap HintButton", 20))
                .Concat(new[] { "wait 5", "screen", "tap VoucherButton", "wait 1", "screen", "tap CloseButton", "tap NextButton", "wait 1", "screen", "wait 5", "screen" });
            string[] screens = Screens(run.Play(lines.ToArray()));

            Assert.Contains("LevelCompletedNotLoggedInPopup", screens[0]);
            Assert.Matches("AdTitle  \"(Cinema ticket|Gift card 100 kr|Weekend for two)\"", screens[0]);
            Assert.Single(Regex.Matches(screens[1], "PreSignupPopup"));
            Assert.Contains("InterstitialAd", screens[2]);
            Assert.Contains("\"Bane 7\"", screens[2]);
            Assert.DoesNotContain("InterstitialAd", screens[3]);
            Assert.DoesNotContain("Popup", screens[3]);
        }

        [Fact]
        public void AWatchedVideoDoublesTheVouchersAndOneClosedEarlyPaysNothing()
        {
            using var run = Returning("email", new JObject());
            string[] screens = Screens(run.Play("wait 3", "tap PlayButton", "wait 3",
                "drag Letter(Clone)#2 Letter(Clone)#3", "wait 15", "drag Letter(Clone)#1 Letter(Clone)#2 Letter(Clone)#3", "wait 4", "screen",
                "tap WatchVideoButton", "wait 1", "screen", "tap CloseButton", "wait 1", "screen",
                "tap WatchVideoButton", "wait 5", "screen", "tap VoucherButton", "wait 1", "screen"));

            string earned = Regex.Match(screens[0], "VoucherPoints  \"(\\d+)\"").Groups[1].Value;
            Assert.NotEqual("0", earned);
            Assert.Contains("WatchVideoButton", screens[0]);
            Assert.Contains("MelririxAdsPopup", screens[1]);
            Assert.DoesNotContain("MelririxAdsPopup", screens[2]);
            Assert.Contains("VoucherPoints  \"" + earned + "\"", screens[2]);
            Assert.Contains("VoucherPoints  \"" + 2 * int.Parse(earned) + "\"", screens[3]);
            Assert.DoesNotContain("WatchVideoButton", screens[3]);
            Assert.Equal(2 * int.Parse(earned), (int)run.StoredPlayer()["vp"]);
            // One page opens: the web-view popup on the screen, or the mediator's word that it has no data for it.
            Assert.Equal(1, Regex.Matches(screens[4], "WebViewPopup").Count + Regex.Matches(run.Log, "There is no popup named WebViewPopup").Count);
        }
    }
}

/*
 * Tests for the settings popup and the pages it opens: the music switch and its persistence,
 * logging in and out, the tutorial slides, the credits and more-games popups, and the web view
 * with its delayed sync. SettingsTests plays a fresh GameRun per test and reads its screen dumps,
 * log, stored player and data folder. SettingsRulesTests shares the game booted in this process,
 * opens popups through PopupUtility and taps them through Engine. It also uses the injected
 * RunningGame's server to hold the player that a sync fetches.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MidaVel.Plugin;
using MidaVel.Plugin.Backend;
using MidaVel.PopupMediator;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace MidaVel.Tests
{
    /// <summary>Part 4 of shared/JOBS.md, settings and pages, played through the host.</summary>
    public class SettingsTests
    {
        /// <summary>
        /// The first start needs about 5 seconds for the intro, and CloseButton dismisses the popup
        /// shown on a first start before settings can be reached.
        /// </summary>
        const string ToTheSettings = "wait 5\ntap CloseButton\ntap SettingsButton";

        /// <summary>
        /// Entry 0 of the split is the text before the first dump, so it is skipped.
        /// </summary>
        static string[] Screens(string output)
        {
            return output.Split("Splash (scene)").Skip(1).ToArray();
        }

        [Fact]
        public void MusicSwitchedOffInTheSettingsStaysOffAfterARestartAndADeviceLogsIn()
        {
            using var run = new GameRun();
            string[] screens = Screens(run.Play(ToTheSettings, "screen", "tap MusicButton", "screen"));
            Assert.Contains("RestoreButton [button]", screens[0]);
            Assert.Contains("\"Version: 1.0.0\"", screens[0]);
            // The player ID shown is the one user the server created for the device login.
            Assert.Contains("\"PlayerID: " + run.Server.DeviceUsers.Values.Single() + "\"", screens[0]);
            Assert.Contains("LoginButton [button]  \"Log ind\"", screens[0]);
            Assert.Contains("\"Musik til\"", screens[0]);
            Assert.Contains("MusicIcon [image MusicOff]", screens[1]);
            // The music choice is saved on the stored player, not only on the screen.
            Assert.False((bool)run.StoredPlayer()["music"]);

            // Playing the same run again starts the game from its saved data, so this checks that
            // music is still off after a restart. On a device account, the login button opens the
            // pre-signup popup.
            screens = Screens(run.Play("wait 3", "tap CloseButton", "tap SettingsButton", "screen", "tap LoginButton", "screen"));
            Assert.Contains("MusicButton [button]  \"Musik fra\"", screens[0]);
            Assert.Contains("MusicIcon [image MusicOff]", screens[0]);
            Assert.Contains("SoundButton [button]  \"Lyd til\"", screens[0]);
            Assert.Contains("PreSignupPopup", screens[1]);
        }

        [Fact]
        public void AnEmailAccountLogsOutToANewDeviceIdentityAndAFreshPlayer()
        {
            using var run = new GameRun();
            // Current consents (terms_conditions 1) keep the start from opening the signup at the
            // terms step, as it does in StartTests when they are 0.
            run.StorePlayer(run.Server.IssueToken("user-1", "email"), new JObject { ["progress"] = 7 });
            run.Server.Consents["user-1"] = new List<MidaVel.Server.Consent>
            {
                new MidaVel.Server.Consent { legal_package_id = 13, policy = 1, terms_conditions = 1, consent_form = 1, application_id = 6 }
            };
            string[] screens = Screens(run.Play("wait 3", "tap SettingsButton", "screen", "tap LoginButton", "wait 3", "screen"));
            Assert.Contains("LoginButton [button]  \"Log ud\"", screens[0]);
            Assert.Contains("\"PlayerID: user-1\"", screens[0]);
            Assert.Contains("LoginButton [button]  \"Log ind\"", screens[1]);
            Assert.DoesNotContain("user-1", screens[1]);

            // After logout, the saved token belongs to a device identity without a PV user, and
            // the cached player file has been deleted.
            string token = (string)JObject.Parse(File.ReadAllText(Path.Combine(run.DataFolder, "prefs.json")))["JalviVik.AuthToken"];
            Assert.False(UserToken.Create(token).HasPVUser);
            Assert.False(File.Exists(Path.Combine(run.DataFolder, "PVPlugin.resource.player.json")));
        }

        [Fact]
        public void TheTutorialTurnsItsPagesAndTheCreditsAndMoreGamesOpenAndClose()
        {
            using var run = new GameRun();
            // Two Next taps reach Slide3 and Previous goes back to Slide2, with one-second waits
            // so each slide move finishes. Settings is closed before CrossPromoButton so that the
            // more-games screen stands alone.
            string[] screens = Screens(run.Play(ToTheSettings, "tap InstructionButton", "screen",
                "tap NextButton", "wait 1", "tap NextButton", "wait 1", "screen", "tap PreviousButton", "wait 1", "screen",
                "tap TutorialPopup/CloseButton", "tap CreditsButton", "screen", "tap CreditsPopup/CloseButton",
                "tap SettingsPopup/CloseButton", "tap CrossPromoButton", "screen", "tap MoreGamesPopup/CloseButton", "screen"));
            Assert.Contains("Slide1", screens[0]);
            // The first slide offers no Previous button, and the last offers no Next button.
            Assert.DoesNotContain("PreviousButton", screens[0]);
            Assert.Contains("Slide3", screens[1]);
            Assert.DoesNotContain("NextButton", screens[1]);
            Assert.Contains("Slide2", screens[2]);
            Assert.DoesNotContain("Slide3", screens[2]);
            Assert.Contains("NextButton", screens[2]);
            Assert.Contains("CreditsPopup", screens[3]);
            Assert.DoesNotContain("TutorialPopup", screens[3]);
            Assert.Contains("\"Flere spil\"", screens[4]);
            Assert.DoesNotContain("SettingsPopup", screens[4]);
            Assert.DoesNotContain("MoreGamesPopup", screens[5]);
        }

        [Fact]
        public void TheRulesAndDataPagesOpenInTheWebViewAndClosingSyncsLater()
        {
            using var run = new GameRun();
            // Back on the first page closes the web view. After the Data page is closed with the
            // top-bar button, waiting 4.1 s gives the delayed sync time to fire.
            string[] screens = Screens(run.Play(ToTheSettings, "tap RulesButton", "wait 1", "screen", "tap BackButton", "screen",
                "tap DataButton", "tap WebViewPopup/TopBar/CloseButton", "wait 4.1", "screen"));
            Assert.Contains("WebViewPopup", screens[0]);
            Assert.Contains("LogoCenter", screens[0]);
            Assert.DoesNotContain("WebViewPopup", screens[1]);
            // The log records each address the web view opens, with its query values, as built
            // from the game settings.
            Assert.Contains("Opening webview with url: https://www.voucher-portal.example/faq/?application_id=5&lang=da&plugin=ordsuppe", run.Log);
            Assert.Contains("Opening webview with url: https://www.voucher-portal.example/support-pv/?legal_package_id=13&section=privacy-policy", run.Log);
            Assert.DoesNotContain("WebViewPopup", screens[2]);
            Assert.Contains("Notification dispatched: ForceSync", run.Log);
        }
    }

    /// <summary>The rules the settings and pages rest on, on the game booted in this process.</summary>
    [Collection("running game")]
    public class SettingsRulesTests
    {
        /// <summary>
        /// Injected by xUnit as the shared collection fixture. Only its Server is used, to hold the
        /// player that a sync will fetch.
        /// </summary>
        readonly RunningGame game;

        public SettingsRulesTests(RunningGame game)
        {
            this.game = game;
        }

        /// <summary>
        /// Name of the popup on top of the stack, or null when none is open.
        /// </summary>
        static string Top => MidaVel.PopupMediator.PopupMediator.Instance.Top?.name;

        [Fact]
        public void TheWebViewGoesBackInItsPagesThenClosesAndItsPageMessagesCloseItOrSyncLater()
        {
            int syncs = 0;
            // Counts ForceSync notifications; the callback is unregistered in finally because the
            // shared game keeps its listeners.
            NotificationCallback onSync = p => syncs++;
            Notifications.Instance.Register("ForceSync", onSync);
            // The game server holds the player, so the full retrieval after the sync finds it.
            game.Server.Players[IdentityBackend.Instance.UserToken.Id] = LitJson.JsonMapper.ToJson(BackendAdapter.Instance.GetPlayer());
            try
            {
                PopupUtility.OpenPopup("WebViewPopup", new WebViewPopupVO { Url = "https://pages.example/a" });
                Engine.Run(0.1f);
                var view = Object.FindObjectOfType<UniWebView>();
                Assert.Equal("https://pages.example/a", view.Url);
                Assert.True(view.IsShowing);
                view.Load("https://pages.example/b");
                Engine.Run(0.1f);
                // The view moved from page a to page b, so the first Back returns to a and keeps
                // the popup open, and the second Back closes it.
                Assert.True(Engine.Tap("WebViewPopup/TopBar/BackButton"));
                Assert.Equal("https://pages.example/a", view.Url);
                Assert.Equal("WebViewPopup", Top);
                Assert.True(Engine.Tap("WebViewPopup/TopBar/BackButton"));
                Assert.NotEqual("WebViewPopup", Top);
                // The sync after closing is delayed: none has happened 3.8 s later, and one has by
                // 4.2 s. The == check uses Unity's null, which is true once the view is destroyed.
                Engine.Run(3.8f);
                Assert.Equal(0, syncs);
                Assert.True(view == null);
                Engine.Run(0.4f);
                Assert.Equal(1, syncs);

                PopupUtility.OpenPopup("WebViewPopup", new WebViewPopupVO { Url = "https://pages.example/a" });
                Engine.Run(0.1f);
                view = Object.FindObjectOfType<UniWebView>();
                // The vouchers-updated message asks for a sync while the view stays open. An
                // unknown message does nothing, so after 4.2 s the count is 2, not 3.
                view.SendPageMessage("uniwebview://vouchers-updated");
                view.SendPageMessage("uniwebview://something-else");
                Engine.Run(4.2f);
                Assert.Equal(2, syncs);
                Assert.Equal("WebViewPopup", Top);
                // The close message closes the popup at once, and one more delayed sync follows.
                view.SendPageMessage("uniwebview://close");
                Assert.NotEqual("WebViewPopup", Top);
                Engine.Run(4.2f);
                Assert.Equal(3, syncs);
            }
            finally
            {
                Notifications.Instance.Unregister("ForceSync", onSync);
            }
        }

        [Fact]
        public void ThePageAddressesCarryTheTokenOrEmptyWithoutOne()
        {
            string token = IdentityBackend.Instance.UserToken.ToString();
            // The voucher address is the auth base, then /voucher/?id=, then plugin,
            // application_id, partner and finally the token, in that order.
            Assert.Equal(PVSettings.AuthWebBaseURL + "/voucher/?id=2&plugin=" + PVSettings.PluginID + "&application_id=" + PVSettings.Instance.ApplicationID
                + "&partner=" + PVSettings.Instance.PartnerID + "&token=" + token, WebViewPopupVO.VoucherUrl(2));
            Assert.EndsWith("&token=" + token, WebViewPopupVO.VoucherShopUrl());
            Assert.StartsWith(PVSettings.AuthWebBaseURL + "/login/?", WebViewPopupVO.MyAccountUrl());

            // The token is cleared through reflection and restored in finally, since the shared
            // game depends on it.
            var userToken = typeof(IdentityBackend).GetProperty("UserToken");
            object had = userToken.GetValue(IdentityBackend.Instance);
            userToken.SetValue(IdentityBackend.Instance, null);
            try
            {
                // With no token, every page address ends with "token=empty".
                Assert.EndsWith("&token=empty", WebViewPopupVO.VoucherUrl(2));
                Assert.EndsWith("&token=empty", WebViewPopupVO.VoucherShopUrl());
                Assert.EndsWith("&token=empty", WebViewPopupVO.MyAccountUrl());
            }
            finally
            {
                userToken.SetValue(IdentityBackend.Instance, had);
            }
        }

        [Fact]
        public void TheTutorialOpensAgainOnItsFirstSlideInPlaceWithItsButtonsWorking()
        {
            PopupUtility.OpenPopup("TutorialPopup");
            Engine.Run(0.1f);
            Assert.True(Engine.Tap("TutorialPopup/NextButton"));
            Engine.Run(1);
            Assert.True(Engine.Tap("TutorialPopup/NextButton"));
            Engine.Run(0.1f);
            // Closing in the middle of the slide animation is the case under test: the reopened
            // popup must not keep the half-moved position.
            Assert.True(Engine.Tap("TutorialPopup/CloseButton"));   // while the slide moves

            PopupUtility.OpenPopup("TutorialPopup");
            Engine.Run(0.1f);
            var slide = (RectTransform)Object.FindObjectOfType<TutorialPopup>().transform.Find("Slides/Slide1");
            // Anchors from (0,0) to (1,1) mean Slide1 fills the slides area again, back in place.
            Assert.Equal(Vector2.zero, slide.anchorMin);
            Assert.Equal(Vector2.one, slide.anchorMax);
            Assert.True(Engine.Tap("TutorialPopup/NextButton"));
            Engine.Run(1);
            // The Next button must still respond after the reopen.
            Assert.Contains("Slide2", Engine.Screen());
            Assert.True(Engine.Tap("TutorialPopup/CloseButton"));
        }

        [Fact]
        public void AClosedWebViewNoLongerFollowsThePlayersPoints()
        {
            // The server holds the current player, so the sync after closing finds it.
            game.Server.Players[IdentityBackend.Instance.UserToken.Id] = LitJson.JsonMapper.ToJson(BackendAdapter.Instance.GetPlayer());
            PopupUtility.OpenPopup("WebViewPopup", new WebViewPopupVO { Url = "https://pages.example/a" });
            Engine.Run(0.1f);
            var label = Object.FindObjectOfType<WebViewPopup>().transform.Find("TopBar/VPDisplay/Label").GetComponent<TMPro.TextMeshProUGUI>();
            // While the popup is open, the top-bar label follows the player's "vp" value.
            Notifications.Instance.DispatchGameEvent(new PVBackendLogic.Events.DebugSetPlayerDataEvent { key = "vp", value = 11 });
            Assert.Equal("11", label.text);
            Assert.True(Engine.Tap("WebViewPopup/TopBar/CloseButton"));
            Notifications.Instance.DispatchGameEvent(new PVBackendLogic.Events.DebugSetPlayerDataEvent { key = "vp", value = 12 });
            // The value changes after the close, and the wait covers the delayed sync, yet the
            // label must still show 11.
            Engine.Run(4.2f);

            Assert.Equal("11", label.text);
        }
    }
}

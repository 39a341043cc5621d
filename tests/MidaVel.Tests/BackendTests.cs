using System.Collections.Generic;
using System.Linq;
using MidaVel.Plugin.Backend;
using MidaVel.WordGame.Gamelogic;
using UnityEngine;
using Xunit;

namespace MidaVel.Tests
{
    /// <summary>The rules the start rests on, on the game booted in this process.</summary>
    [Collection("running game")]
    public class BackendTests
    {
        readonly RunningGame game;

        public BackendTests(RunningGame game)
        {
            this.game = game;
        }

        [Fact]
        public void ADispatchInsideAHandlerWaitsUntilTheCurrentHandlersHaveRun()
        {
            var calls = new List<string>();
            NotificationCallback second = p => calls.Add("second");
            Notifications.Instance.Register("test outer", p =>
            {
                calls.Add("outer");
                Notifications.Instance.Dispatch("test inner");
                Notifications.Instance.Register("test outer", second);
            });
            Notifications.Instance.Register("test outer", p => calls.Add("outer 2"));
            Notifications.Instance.Register("test inner", p => calls.Add("inner"));

            Notifications.Instance.Dispatch("test outer");

            Assert.Equal(new[] { "outer", "outer 2", "inner" }, calls);
        }

        [Theory]
        [InlineData(401, EventsSendErrorID.ServerInvalidToken)]
        [InlineData(404, EventsSendErrorID.HttpError)]
        [InlineData(409, EventsSendErrorID.ServerDevicesMutualConflict)]
        [InlineData(418, EventsSendErrorID.ServerError)]
        [InlineData(200, EventsSendErrorID.OK)]
        public void SyncStatusCodesAreMappedToTheirErrors(int status, EventsSendErrorID expected)
        {
            Engine.Run(0.5f);
            game.Server.SyncStatus = status == 200 ? (int?)null : status;
            EventsSendErrorID? result = null;
            Object.FindObjectOfType<PVBackend>().SendEventsToServer(e => result = e);
            Engine.RunUntil(() => result != null, 10);
            game.Server.SyncStatus = null;
            Assert.Equal(expected, result);
        }

        [Fact]
        public void TheGameClockTicksEverySecond()
        {
            int ticks = 0;
            NotificationCallback tick = p => ticks++;
            Notifications.Instance.Register("TimerTick", tick);
            Engine.Run(3.05f);
            Notifications.Instance.Unregister("TimerTick", tick);
            Assert.Equal(3, ticks);
        }

        [Fact]
        public void TheSoundAndMusicSwitchesAreStoredOnThePlayer()
        {
            Notifications.Instance.Dispatch("ToggleMusic", false);
            Notifications.Instance.Dispatch("ToggleSound", false);
            Engine.Run(0.1f);
            Assert.False(BackendAdapter.Instance.GetPlayer().music);
            Assert.False(BackendAdapter.Instance.GetPlayer().sound);
            Notifications.Instance.Dispatch("ToggleMusic", true);
            Notifications.Instance.Dispatch("ToggleSound", true);
            Assert.True(BackendAdapter.Instance.GetPlayer().music);
        }

        [Fact]
        public void TheStartScreenPlaysItsMusicAndPopupsAndButtonsTheirSounds()
        {
            Assert.Contains("MelririxLoop", AudioSource.Played);
            AudioSource.Played.Clear();
            PopupUtility.OpenPopup("MessagePopup", new MidaVel.PopupMediator.MessagePopupVO { Message = "Hej" });
            Notifications.Instance.Dispatch("ClosePopup");
            Engine.Run(0.1f);
            Assert.Equal(new[] { "PopupIn", "PopupOut", "ButtonClick" }, AudioSource.Played.Intersect(new[] { "PopupIn", "ButtonClick", "PopupOut" }));
        }

        [Fact]
        public void PopupsStackAndTheButtonsOfTheTopOneCloseIt()
        {
            var closed = new List<MidaVel.PopupMediator.ClosePopupParameters>();
            NotificationCallback onClosed = p => closed.Add((MidaVel.PopupMediator.ClosePopupParameters)p);
            Notifications.Instance.Register("ClosedPopup", onClosed);
            PopupUtility.OpenPopup("MessagePopup", new MidaVel.PopupMediator.MessagePopupVO { Message = "Under" });
            PopupUtility.OpenPopup("DialogPopup", new MidaVel.PopupMediator.DialogPopupVO { Message = "Sikker?" });
            Engine.Run(0.1f);
            Assert.Contains("\"Sikker?\"", Engine.Screen());

            Assert.True(Engine.Tap("OKButton"));
            var dialog = (MidaVel.PopupMediator.DialogPopup)closed.Single().Popup;
            Assert.Equal(MidaVel.PopupMediator.DialogButtons.OK, dialog.ViewObject.ButtonPressed);
            Assert.Equal("MessagePopup", MidaVel.PopupMediator.PopupMediator.Instance.Top.name);

            PopupUtility.OpenPopup("DialogPopup", new MidaVel.PopupMediator.DialogPopupVO { Message = "Igen?" });
            PopupUtility.ClosePopup("MessagePopup");
            Notifications.Instance.Unregister("ClosedPopup", onClosed);
            Assert.Equal("DialogPopup", MidaVel.PopupMediator.PopupMediator.Instance.Top.name);
            Notifications.Instance.Dispatch("ClosePopup");
            Assert.DoesNotContain("Igen?", Engine.Screen());
        }

        [Fact]
        public void LevelsStartWithTheTutorialsAndTheSeedFixesTheOrder()
        {
            var levels = Object.FindObjectOfType<LevelController>();
            levels.Load(true);
            string[] order = Enumerable.Range(0, 20).Select(i => levels.GetLevel(i).words[0]).ToArray();
            Assert.Equal(new[] { "KAT", "SOL", "HUND" }, order.Take(3));
            Assert.Equal(20, order.Distinct().Count());

            Notifications.Instance.Dispatch("LoginStatusChanged", true);
            levels.Load(false);
            Assert.Equal(order, Enumerable.Range(0, 20).Select(i => levels.GetLevel(i).words[0]));
        }
    }
}

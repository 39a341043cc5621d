/*
 * Runs checks against the one game booted in this process, which the "running game" collection
 * shares between these tests. Each check drives the game clock with Engine.Run or Engine.RunUntil,
 * sends notifications and reads back backend callbacks, player flags, popups, sounds and level
 * order. The game is shared, so any check that changes a setting (the server's sync status, the
 * network timeout, the server variable) puts it back before its asserts or in a finally block.
 * SlowServer is a small HTTP server on a loopback socket, used where the answer must be late,
 * missing or failing.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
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
            // While "test outer" is being handled, this handler dispatches "test inner" and
            // registers another "test outer" handler. The expected order outer, outer 2, inner
            // means the inner dispatch waits for the remaining outer handlers, and the handler
            // added during the dispatch does not run in it.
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
            // A status of 200 clears the override so the server answers normally; any other code
            // becomes the status the server answers the sync with, e.g. 418, which has no case of
            // its own, is expected as ServerError while 404 gives HttpError.
            game.Server.SyncStatus = status == 200 ? (int?)null : status;
            EventsSendErrorID? result = null;
            // The result is nullable so that RunUntil can tell when the callback has reported for
            // the first time.
            Object.FindObjectOfType<PVBackend>().SendEventsToServer(e => result = e);
            Engine.RunUntil(() => result != null, 10);
            // Reset before the assert so a failing check cannot leave the shared server answering
            // errors to later tests.
            game.Server.SyncStatus = null;
            Assert.Equal(expected, result);
        }

        [Fact]
        public void TheGameClockTicksEverySecond()
        {
            int ticks = 0;
            NotificationCallback tick = p => ticks++;
            Notifications.Instance.Register("TimerTick", tick);
            // The 0.05 margin past three seconds lets the third tick land inside the run without a
            // fourth one.
            Engine.Run(3.05f);
            // Unregistered so the closure stops counting once this check is done.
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
            // Both switches are turned back on because the player is shared; the last assert runs
            // without advancing the clock, so the music flag must be set while the dispatch is
            // handled.
            Notifications.Instance.Dispatch("ToggleMusic", true);
            Notifications.Instance.Dispatch("ToggleSound", true);
            Assert.True(BackendAdapter.Instance.GetPlayer().music);
        }

        [Fact]
        public void TheStartScreenPlaysItsMusicAndPopupsAndButtonsTheirSounds()
        {
            // The loop was started by the start screen before this check began.
            Assert.Contains("MelririxLoop", AudioSource.Played);
            // Cleared so only the sounds of the popup sequence below are compared.
            AudioSource.Played.Clear();
            PopupUtility.OpenPopup("MessagePopup", new MidaVel.PopupMediator.MessagePopupVO { Message = "Hej" });
            Notifications.Instance.Dispatch("ClosePopup");
            Engine.Run(0.1f);
            // Intersect keeps the order of Played and drops repeats, so this checks that each
            // sound was played and that they came in this order.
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
            // The screen dump shows label text in quotes, so the open dialog is the one on top.
            Assert.Contains("\"Sikker?\"", Engine.Screen());

            // Tapping OK on the top dialog closes only that popup: exactly one ClosedPopup
            // arrives, it carries the pressed button, and the message popup below becomes the top.
            Assert.True(Engine.Tap("OKButton"));
            var dialog = (MidaVel.PopupMediator.DialogPopup)closed.Single().Popup;
            Assert.Equal(MidaVel.PopupMediator.DialogButtons.OK, dialog.ViewObject.ButtonPressed);
            Assert.Equal("MessagePopup", MidaVel.PopupMediator.PopupMediator.Instance.Top.name);

            PopupUtility.OpenPopup("DialogPopup", new MidaVel.PopupMediator.DialogPopupVO { Message = "Igen?" });
            // Closing by name removes the message popup from under the new dialog and leaves the
            // dialog on top.
            PopupUtility.ClosePopup("MessagePopup");
            Notifications.Instance.Unregister("ClosedPopup", onClosed);
            Assert.Equal("DialogPopup", MidaVel.PopupMediator.PopupMediator.Instance.Top.name);
            // A plain ClosePopup acts on the top popup, so the second dialog's text leaves the
            // screen.
            Notifications.Instance.Dispatch("ClosePopup");
            Assert.DoesNotContain("Igen?", Engine.Screen());
        }

        [Fact]
        public void LevelsStartWithTheTutorialsAndTheSeedFixesTheOrder()
        {
            var levels = Object.FindObjectOfType<LevelController>();
            levels.Load(true);
            // The first word of each of the first 20 levels stands for the level order.
            string[] order = Enumerable.Range(0, 20).Select(i => levels.GetLevel(i).words[0]).ToArray();
            // The three tutorial levels come first, and all 20 first words differ.
            Assert.Equal(new[] { "KAT", "SOL", "HUND" }, order.Take(3));
            Assert.Equal(20, order.Distinct().Count());

            Notifications.Instance.Dispatch("LoginStatusChanged", true);
            levels.Load(false);
            // After the login change and a second load the order is the same, as the seed fixes
            // it.
            Assert.Equal(order, Enumerable.Range(0, 20).Select(i => levels.GetLevel(i).words[0]));
        }

        [Fact]
        public void ASyncAskedForWhileOneRunsIsRefusedUntilTheRunningOneEnds()
        {
            Engine.Run(0.5f);
            var backend = Object.FindObjectOfType<PVBackend>();
            var results = new List<EventsSendErrorID>();
            // The three sends come in the same frame; the later two are refused at once with
            // SendInProgress, so the first one's OK is added last.
            backend.SendEventsToServer(e => results.Add(e));
            backend.SendEventsToServer(e => results.Add(e));
            backend.SendEventsToServer(e => results.Add(e));
            Engine.RunUntil(() => results.Count == 3, 10);
            // The extra half second checks that no fourth result arrives after the three.
            Engine.Run(0.5f);
            Assert.Equal(new[] { EventsSendErrorID.SendInProgress, EventsSendErrorID.SendInProgress, EventsSendErrorID.OK }, results);
        }

        [Fact]
        public void APostWaitsTheConfiguredTimeAndATimeoutIsReportedOnce()
        {
            var backend = Object.FindObjectOfType<PVBackend>();
            var answers = new List<(bool, long)>();
            // The server waits 2000 ms, then answers 200 with "[]". The post must wait that long
            // and report no error, within the 20 limit of RunUntil.
            using (var slow = new SlowServer(2000, 200, "[]"))
            {
                backend.HttpPostJSON(slow.Url + "/app/sync", "[]", (err, code, body) => answers.Add((err, code)));
                Engine.RunUntil(() => answers.Count > 0, 20);
            }
            Assert.Equal(new[] { (false, 200L) }, answers);

            answers.Clear();
            int timeout = PVSettings.NetworkTimeout;
            // The shortened timeout is restored in finally, since the settings are shared.
            PVSettings.NetworkTimeout = 1;
            try
            {
                // This server never answers, so only the game's own timeout can end the request;
                // the using declaration disposes it when the try block ends.
                using var silent = new SlowServer(Timeout.Infinite, 200, "[]");
                backend.HttpPostJSON(silent.Url + "/app/sync", "[]", (err, code, body) => answers.Add((err, code)));
                Engine.RunUntil(() => answers.Count > 0, 20);
                // Running on after the first answer makes a second timeout report show up as a
                // second entry.
                Engine.Run(0.5f);
            }
            finally { PVSettings.NetworkTimeout = timeout; }
            Assert.Equal(new[] { (true, 408L) }, answers);
        }

        [Fact]
        public void AServerErrorOnTheTokenRefreshKeepsTheStoredToken()
        {
            Engine.Run(0.5f);
            var identity = MidaVel.Plugin.IdentityBackend.Instance;
            string token = identity.AuthToken;
            bool done = false;
            string server = System.Environment.GetEnvironmentVariable("MIDAVEL_SERVER");
            // The token refresh is answered with 500, and any other request with 200 and a token
            // issued for another device. A fallback to a fresh login would therefore show up as a
            // different AuthToken.
            using (var failing = new SlowServer(0, 500, "{}", game.Server.IssueToken("another-device", "device")))
            {
                // Initialize is pointed at the failing server through the environment variable,
                // which is restored in finally even if the run fails.
                System.Environment.SetEnvironmentVariable("MIDAVEL_SERVER", failing.Url);
                try
                {
                    // Then wraps Initialize so done is set only once it has finished.
                    identity.StartCoroutine(Then(identity.Initialize(), () => done = true));
                    Engine.RunUntil(() => done, 10);
                }
                finally { System.Environment.SetEnvironmentVariable("MIDAVEL_SERVER", server); }
            }
            Engine.Run(0.5f);
            Assert.True(done);
            Assert.Equal(token, identity.AuthToken);
        }

        /// <summary>
        /// Yields the inner enumerator and calls then only after the runner resumes past it.
        /// </summary>
        static System.Collections.IEnumerator Then(System.Collections.IEnumerator first, System.Action then)
        {
            yield return first;
            then();
        }

        /// <summary>
        /// An HTTP server on 127.0.0.1 that answers every request after a delay (Timeout.Infinite: never), a token
        /// refresh with the status and other requests with 200 and the login answer when one is given.
        /// </summary>
        sealed class SlowServer : System.IDisposable
        {
            /// <summary>
            /// Port 0 lets the system choose a free port, which Url reads back from the started
            /// listener.
            /// </summary>
            readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            /// <summary>
            /// Cancelling it ends the accept loop and cuts short every pending answer delay.
            /// </summary>
            readonly CancellationTokenSource stop = new CancellationTokenSource();
            public string Url => "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;

            public SlowServer(int delay, int status, string body, string login = null)
            {
                listener.Start();
                // Each accepted client is served in its own task, so a delayed answer does not
                // hold up the next accept.
                Task.Run(async () =>
                {
                    while (!stop.IsCancellationRequested)
                    {
                        TcpClient client;
                        // Cancellation or a stopped listener throws here, and that ends the loop.
                        try { client = await listener.AcceptTcpClientAsync(stop.Token); }
                        catch (System.Exception) { return; }
                        _ = Task.Run(async () =>
                        {
                            using (client)
                            {
                                try
                                {
                                    string request = await ReadRequest(client.GetStream());
                                    // With Timeout.Infinite the delay ends only when Dispose
                                    // cancels; the exception is swallowed and the client is closed
                                    // without an answer.
                                    await Task.Delay(delay, stop.Token);
                                    // The login answer is used only when one was given and the
                                    // request line is not a POST to /token/refresh; the refresh
                                    // gets the configured status and body.
                                    bool isLogin = login != null && !request.StartsWith("POST /token/refresh");
                                    string text = isLogin ? login : body;
                                    // Content-Length counts the UTF-8 bytes of the text, and
                                    // Connection: close ends the exchange after one answer.
                                    byte[] answer = Encoding.UTF8.GetBytes("HTTP/1.1 " + (isLogin ? 200 : status) + " Answer\r\nContent-Length: "
                                        + Encoding.UTF8.GetByteCount(text) + "\r\nConnection: close\r\n\r\n" + text);
                                    await client.GetStream().WriteAsync(answer, 0, answer.Length);
                                }
                                catch (System.Exception) { }
                            }
                        });
                    }
                });
            }

            /// <summary>
            /// Reads until the blank line after the headers has been seen and the body of the
            /// stated Content-Length has arrived, or until the client closes. E.g. with the blank
            /// line at index 100 and Content-Length 2, the loop stops once 106 characters have been
            /// read. Each byte is decoded with ASCII as one character, so characters and bytes
            /// count alike.
            /// </summary>
            static async Task<string> ReadRequest(NetworkStream stream)
            {
                var read = new StringBuilder();
                var buffer = new byte[8192];
                int headerEnd, length = 0;
                while ((headerEnd = read.ToString().IndexOf("\r\n\r\n")) < 0 || read.Length < headerEnd + 4 + length)
                {
                    int n = await stream.ReadAsync(buffer, 0, buffer.Length);
                    if (n == 0) break;
                    read.Append(Encoding.ASCII.GetString(buffer, 0, n));
                    var match = Regex.Match(read.ToString(), @"Content-Length: *(\d+)", RegexOptions.IgnoreCase);
                    // Without the header the length stays 0, so the request ends at the blank
                    // line.
                    if (match.Success) length = int.Parse(match.Groups[1].Value);
                }
                return read.ToString();
            }

            public void Dispose()
            {
                // Cancel comes first so the loop and the pending delays end before the listener
                // stops.
                stop.Cancel();
                listener.Stop();
            }
        }
    }
}

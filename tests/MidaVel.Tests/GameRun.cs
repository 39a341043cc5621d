using System;
using System.Diagnostics;
using System.IO;
using MidaVel.Server;
using Newtonsoft.Json.Linq;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace MidaVel.Tests
{
    /// <summary>
    /// Plays the game as a person does: the host runs it in its own process on a data folder of its own,
    /// against the server stand-in of this test; the lines are the player's actions.
    /// </summary>
    public sealed class GameRun : IDisposable
    {
        public readonly StandInServer Server = new StandInServer(Path.Combine(AppContext.BaseDirectory, "Resources"));
        public readonly string DataFolder = Path.Combine(Path.GetTempPath(), "MidaVel.Tests", Guid.NewGuid().ToString("N"));
        public string Log { get; private set; }
        readonly string serverUrl;

        public GameRun()
        {
            serverUrl = Server.Start();
        }

        /// <summary>Starts the game, types the lines and returns what the host printed.</summary>
        public string Play(params string[] lines)
        {
            var start = new ProcessStartInfo("dotnet", "exec \"" + Path.Combine(AppContext.BaseDirectory, "Host.dll") + "\"")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                WorkingDirectory = AppContext.BaseDirectory,
            };
            start.Environment["MIDAVEL_SERVER"] = serverUrl;
            start.Environment["MIDAVEL_DATA"] = DataFolder;
            using var process = Process.Start(start);
            var errors = process.StandardError.ReadToEndAsync();
            process.StandardInput.Write(string.Join("\n", lines) + "\n");
            process.StandardInput.Close();
            string output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            Log = errors.Result;
            return output;
        }

        /// <summary>
        /// A returning device player: the token and the player as the game stores them, the intro seen.
        /// </summary>
        public void StorePlayer(string token, JObject playerChanges = null)
        {
            Directory.CreateDirectory(DataFolder);
            File.WriteAllText(Path.Combine(DataFolder, "prefs.json"),
                new JObject { ["JalviVik.AuthToken"] = token, ["HasSeenIntroVideo"] = 1 }.ToString());
            if (playerChanges == null) return;
            var player = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "player.json")));
            player.Merge(playerChanges);
            File.WriteAllText(Path.Combine(DataFolder, "PVPlugin.resource.player.json"), player.ToString());
        }

        public JObject StoredPlayer()
        {
            return JObject.Parse(File.ReadAllText(Path.Combine(DataFolder, "PVPlugin.resource.player.json")));
        }

        public void Dispose()
        {
            Server.Dispose();
            if (Directory.Exists(DataFolder)) Directory.Delete(DataFolder, true);
        }
    }
}

using System;
using System.Diagnostics;
using System.IO;
using System.Text;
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
        public StandInServer Server { get; private set; }
        public string DataFolder;   // the phone's storage; another folder is another phone on the same server
        public string Log { get; private set; }
        string serverUrl;
        readonly string root = Path.Combine(Path.GetTempPath(), "MidaVel.Tests", Guid.NewGuid().ToString("N"));
        readonly string serverFolder;

        /// <param name="serverKeepsState">the server keeps its state in a folder, so that it can restart on it</param>
        public GameRun(bool serverKeepsState = false)
        {
            DataFolder = Path.Combine(root, "phone");
            serverFolder = serverKeepsState ? Path.Combine(root, "server") : null;
            RestartServer();
        }

        /// <summary>A new server stand-in on what the last one kept.</summary>
        public void RestartServer()
        {
            Server?.Dispose();
            Server = new StandInServer(Path.Combine(AppContext.BaseDirectory, "Resources"), serverFolder);
            serverUrl = Server.Start();
        }

        /// <summary>Starts the game, types the lines and returns what the host printed.</summary>
        public string Play(params string[] lines)
        {
            return Play((object[])lines);
        }

        /// <summary>As Play; a Func&lt;string&gt; line is made when the host has done the lines before it.</summary>
        public string Play(params object[] lines)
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
            var output = new StringBuilder();
            for (int i = 0; i < lines.Length; i++)
            {
                if (lines[i] is Func<string> later)
                {
                    process.StandardInput.WriteLine("mark " + i);   // echoed as "? mark i" once done
                    process.StandardInput.Flush();
                    string line;
                    while ((line = process.StandardOutput.ReadLine()) != null && line != "? mark " + i)
                        output.AppendLine(line);
                    lines[i] = later();
                }
                process.StandardInput.WriteLine(lines[i]);
            }
            process.StandardInput.Close();
            output.Append(process.StandardOutput.ReadToEnd());
            process.WaitForExit();
            Log = errors.Result;
            return output.ToString();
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
            if (Directory.Exists(root)) Directory.Delete(root, true);
        }
    }
}

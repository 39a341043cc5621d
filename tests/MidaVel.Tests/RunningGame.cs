using System;
using System.IO;
using MidaVel.Server;
using UnityEngine;
using Xunit;

namespace MidaVel.Tests
{
    /// <summary>
    /// The game booted once in this process on the engine stand-in, up to the start screen, against a
    /// server stand-in of its own. The game's statics live as long as the process, so it boots once.
    /// </summary>
    public sealed class RunningGame : IDisposable
    {
        public readonly StandInServer Server = new StandInServer(Path.Combine(AppContext.BaseDirectory, "Resources"));

        readonly string dataFolder = Path.Combine(Path.GetTempPath(), "MidaVel.Tests", Guid.NewGuid().ToString("N"));

        public RunningGame()
        {
            Environment.SetEnvironmentVariable("MIDAVEL_SERVER", Server.Start());
            Environment.SetEnvironmentVariable("MIDAVEL_DATA", dataFolder);
            Engine.Start();
            Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType<StartGame>() != null, 30);
        }

        public void Dispose()
        {
            Engine.Quit();
            Server.Dispose();
            Directory.Delete(dataFolder, true);
        }
    }

    [CollectionDefinition("running game")]
    public class RunningGameCollection : ICollectionFixture<RunningGame> { }
}

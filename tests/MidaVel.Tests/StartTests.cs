using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MidaVel.Tests
{
    /// <summary>Part 1 of shared/JOBS.md: the start.</summary>
    public class StartTests
    {
        [Fact]
        public void FirstStartPlaysTheIntroThenShowsTheStartScreenAndTheSecondGoesStraightThere()
        {
            using var run = new GameRun();
            string first = run.Play("wait 5", "screen");
            Assert.Contains("Video was prepared", run.Log);
            Assert.Contains("Splash (scene)", first);
            Assert.Contains("PlayButton [button]", first);
            Assert.Contains("SettingsButton [button]", first);

            string second = run.Play("wait 2", "screen");
            Assert.DoesNotContain("Video was prepared", run.Log);
            Assert.Contains("PlayButton [button]", second);
        }
    }
}

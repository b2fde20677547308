using System;
using System.IO;
using System.Linq;
using Player;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The numbered-scene mini-games, each played from its scene and input script in scenes/scenegames
    // (screen = world + (512, 384)): first the failing move, then the winning moves up to the progress being done.
    [Collection("Engine")]
    public class SceneGameTests
    {
        [Theory]
        [InlineData("scene-01", 10, "'miss'")]                                // a tap out of the green zone
        [InlineData("scene-02", 12, "the log fell: missed catch")]             // nobody catches the log
        [InlineData("scene-03", 10, "the arrow flew past the spider")]         // the spider left on its web
        [InlineData("scene-05", 10, "a wrong action")]                         // LAUGH before STAKE
        [InlineData("scene-06", 9, "a wrong variant")]                         // the right head changed for a wrong one
        [InlineData("scene-07", 15, "hit an obstacle")]                        // no taps: the flyer falls onto a pipe
        [InlineData("scene-08", 13, "a carrot fell past the bucket")]          // the bucket left in place
        [InlineData("runner", 15, "the runner hit an obstacle")]               // no jump
        public void FailingMoveThenWinningMovesDoTheProgress(string scene, float seconds, string failed)
        {
            string dir = EngineCoreTests.RepoPath("scenes", "scenegames");
            // Invariant culture so the time is written with a dot whatever the machine's culture.
            string time = seconds.ToString(System.Globalization.CultureInfo.InvariantCulture);
            Assert.Equal(0, Program.Main(new[] { "--time", time, "--input", Path.Combine(dir, scene + ".input"), Path.Combine(dir, scene + ".json") }));
            var log = EngineHost.Log.ToList();
            int fail = log.FindIndex(l => l.Contains(failed)), won = log.FindIndex(l => l.Contains("progress done: the game is won"));
            // Both lines must appear and the win must come after the failure. When the check
            // fails, the whole log is the message.
            Assert.True(fail >= 0 && won > fail, string.Join("\n", log));
        }

        // The won runner game restarted by its own actions: a tap jumps again and the progress counts again.
        [Fact]
        public void RunnerRestartedAfterItsWinJumpsAndCountsAgain()
        {
            string dir = EngineCoreTests.RepoPath("scenes", "scenegames");
            Assert.Equal(0, Program.Main(new[] { "--time", "15", "--input", Path.Combine(dir, "runner.input"), Path.Combine(dir, "runner.json") }));
            // Restart and progress reset go through the game's own actions.
            GameObject.Find("Game").GetComponent<ActionRestartGame>().DoAction(null);
            GameObject.Find("Game").GetComponent<ActionProgressReset>().DoAction(null);
            // Jumps are counted before the new input, so the check below sees exactly one more.
            int jumps = EngineHost.Log.Count(l => l.Contains("'jump'"));
            // One click at screen (512, 384), the world origin, then 45 frames at 30 per second
            // (1.5 s).
            var script = new InputScript(new[] { "click 512 384" });
            for (int i = 0; i < 45; i++)
            {
                script.BeforeFrame();
                EngineHost.Step(1f / 30f);
            }
            Assert.Equal(jumps + 1, EngineHost.Log.Count(l => l.Contains("'jump'")));
            // After the reset the progress counts from zero again, so it reads 1.
            Assert.Equal(1, GEvents.FuncEvent<ProgressTextHelper.GetProgressInfo, ProgressTextHelper.ProgressInfo>.Call().Processed);
        }
    }
}

using System;
using System.IO;
using System.Linq;
using Player;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // Issue P: the numbered-scene mini-games, each played from its scene and input script in scenes/scenegames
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
            string time = seconds.ToString(System.Globalization.CultureInfo.InvariantCulture);
            Assert.Equal(0, Program.Main(new[] { "--time", time, "--input", Path.Combine(dir, scene + ".input"), Path.Combine(dir, scene + ".json") }));
            var log = EngineHost.Log.ToList();
            int fail = log.FindIndex(l => l.Contains(failed)), won = log.FindIndex(l => l.Contains("progress done: the game is won"));
            Assert.True(fail >= 0 && won > fail, string.Join("\n", log));
        }
    }
}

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
            string dir = AppContext.BaseDirectory;
            while (!Directory.Exists(Path.Combine(dir, "scenes", "scenegames"))) dir = Path.GetDirectoryName(dir);
            dir = Path.Combine(dir, "scenes", "scenegames");
            EngineHost.Reset();
            UnityEngine.Random.seed = 0;
            Screen.width = 1024;
            Screen.height = 768;
            var loader = new SceneFile(dir);
            EngineHost.ResourceLoader = loader.LoadResource;
            EngineHost.LevelNames = new[] { scene };
            EngineHost.LevelLoader = level => loader.Load(Path.Combine(dir, scene + ".json"));
            var input = InputScript.Load(Path.Combine(dir, scene + ".input"));
            loader.Load(Path.Combine(dir, scene + ".json"));
            for (int i = 0; i < seconds * 30; i++)
            {
                input.BeforeFrame();
                EngineHost.Step(1f / 30f);
            }
            var log = EngineHost.Log.ToList();
            int fail = log.FindIndex(l => l.Contains(failed)), won = log.FindIndex(l => l.Contains("progress done: the game is won"));
            Assert.True(fail >= 0 && won > fail, string.Join("\n", log));
        }
    }
}

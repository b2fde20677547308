using System.IO;
using Player;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // Tests share the engine's global state: none of them run in parallel.
    [CollectionDefinition("Engine", DisableParallelization = true)]
    public class EngineCollection
    {
    }

    [Collection("Engine")]
    public class EngineCoreTests
    {
        // A scene from JSON (single quotes for double), as the player loads it.
        public static GameObject[] Load(string json)
        {
            // Clears the objects and log of any earlier test, so Find and the log checks see only
            // this scene.
            EngineHost.Reset();
            return new SceneFile(".").LoadJson(json.Replace('\'', '"'));
        }

        // A file or folder of the repository, found upwards from the test's build folder.
        public static string RepoPath(params string[] parts)
        {
            // Climbs one folder per pass until the joined path exists as a file or folder. If it
            // never does, GetDirectoryName gives null past the root and Path.Combine throws.
            string dir = System.AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, Path.Combine(parts))) && !Directory.Exists(Path.Combine(dir, Path.Combine(parts)))) dir = Path.GetDirectoryName(dir);
            return Path.Combine(dir, Path.Combine(parts));
        }

        [Fact]
        public void PlayerRunsTheExampleSceneAndLoadingIndicatorTurns()
        {
            // Main returns 0 after the timed run, and the scene stays loaded, so the Finds below
            // read its final state.
            Assert.Equal(0, Program.Main(new[] { "--time", "1", "--step", "0.1", RepoPath("player", "example.json") }));
            Assert.Equal(270f, GameObject.Find("Spinner").transform.eulerAngles.z, 3);
            Assert.Equal(0.625f, GameObject.Find("Far").transform.localScale.x, 3);
        }
    }
}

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
            EngineHost.Reset();
            return new SceneFile(".").LoadJson(json.Replace('\'', '"'));
        }

        // A file or folder of the repository, found upwards from the test's build folder.
        public static string RepoPath(params string[] parts)
        {
            string dir = System.AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, Path.Combine(parts))) && !Directory.Exists(Path.Combine(dir, Path.Combine(parts)))) dir = Path.GetDirectoryName(dir);
            return Path.Combine(dir, Path.Combine(parts));
        }

        [Fact]
        public void PlayerRunsTheExampleSceneAndLoadingIndicatorTurns()
        {
            Assert.Equal(0, Program.Main(new[] { "--time", "1", "--step", "0.1", RepoPath("player", "example.json") }));
            Assert.Equal(270f, GameObject.Find("Spinner").transform.eulerAngles.z, 3);
            Assert.Equal(0.625f, GameObject.Find("Far").transform.localScale.x, 3);
        }

        [Fact]
        public void InstantiateCopiesTheTreeAndRepointsInnerReferences()
        {
            GameObject road = Load("{'objects': [{'name': 'Outside'}, {'name': 'Road', 'components': [{'type': 'ScaleByDepth', 'MaxZ': 20, 'ControlledTransform': ['Road/Near', 'Outside']}]," +
                " 'children': [{'name': 'Near', 'position': [1, 2, 3]}]}]}")[1];
            GameObject copy = (GameObject)Object.Instantiate(road, new Vector3(10, 0, 0), Quaternion.identity);
            ScaleByDepth original = road.GetComponent<ScaleByDepth>(), copied = copy.GetComponent<ScaleByDepth>();
            Assert.Equal("Road(Clone)", copy.name);
            Assert.Equal(20f, copied.MaxZ);
            Assert.NotSame(original.ControlledTransform, copied.ControlledTransform);
            Assert.Same(copy.transform.Find("Near"), copied.ControlledTransform[0]);
            Assert.Same(original.ControlledTransform[1], copied.ControlledTransform[1]);
            Assert.True((copied.ControlledTransform[0].position - new Vector3(11, 2, 3)).magnitude < 1e-4f);
        }
    }
}

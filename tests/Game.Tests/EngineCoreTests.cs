using System.Collections;
using System.Collections.Generic;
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

    // Records what the engine calls on it.
    public class Probe : MonoBehaviour
    {
        public static readonly List<string> Calls = new List<string>();
        public Probe Other;
        bool m_updated;

        void Awake() { Calls.Add(name + " Awake " + (Other != null)); }
        void OnEnable() { Calls.Add(name + " OnEnable"); }
        void Start() { Calls.Add(name + " Start"); }
        void Update() { if (!m_updated) Calls.Add(name + " Update"); m_updated = true; }
        void OnDisable() { Calls.Add(name + " OnDisable"); }
        void OnDestroy() { Calls.Add(name + " OnDestroy"); }
        void Secret(int n) { Calls.Add(name + " Secret " + n); }

        public IEnumerator Routine()
        {
            Calls.Add("begin " + Time.frameCount);
            yield return null;
            Calls.Add("next " + Time.frameCount);
            yield return new WaitForSeconds(0.5f);
            Calls.Add("seconds " + Time.frameCount);
            yield return StartCoroutine(Inner());
            Calls.Add("inner done " + Time.frameCount);
            gameObject.SetActive(false);
            yield return null;
            Calls.Add("never");
        }

        IEnumerator Inner()
        {
            yield return new WaitForFixedUpdate();
            Calls.Add("fixed " + Time.frameCount);
            yield return new WaitForEndOfFrame();
            Calls.Add("end of frame " + Time.frameCount);
        }
    }

    [Collection("Engine")]
    public class EngineCoreTests
    {
        // A scene from JSON (single quotes for double), as the player loads it.
        public static GameObject[] Load(string json)
        {
            EngineHost.Reset();
            Probe.Calls.Clear();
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
        public void LifecycleRunsInUnitysOrder()
        {
            GameObject[] roots = Load("{'objects': [{'name': 'A', 'components': [{'type': 'Probe', 'Other': 'B'}]}, {'name': 'B', 'components': [{'type': 'Probe'}]}]}");
            EngineHost.Step(0.1f);
            Object.Destroy(roots[0]);
            Assert.True(roots[0] != null);
            EngineHost.Step(0.1f);
            Assert.True(roots[0] == null);
            Assert.Equal(new[] { "A Awake True", "A OnEnable", "B Awake False", "B OnEnable", "A Start", "B Start", "A Update", "B Update", "A OnDisable", "A OnDestroy" }, Probe.Calls);
        }

        [Fact]
        public void CoroutinesWaitAndStopWithTheirObject()
        {
            Probe probe = Load("{'objects': [{'name': 'P', 'components': [{'type': 'Probe'}]}]}")[0].GetComponent<Probe>();
            EngineHost.Step(0.25f);
            Probe.Calls.Clear();
            probe.StartCoroutine(probe.Routine());
            EngineHost.Run(8, 0.25f);
            Assert.Equal(new[] { "begin 1", "next 2", "seconds 4", "fixed 5", "end of frame 5", "inner done 5", "P OnDisable" }, Probe.Calls);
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

        [Fact]
        public void SendMessageReachesAPrivateMethod()
        {
            GameObject go = Load("{'objects': [{'name': 'P', 'components': [{'type': 'Probe'}]}]}")[0];
            go.SendMessage("Secret", 7);
            go.SendMessage("Missing", SendMessageOptions.DontRequireReceiver);
            go.SendMessage("Missing");
            Assert.Contains("P Secret 7", Probe.Calls);
            Assert.Equal("Error: SendMessage Missing has no receiver!", EngineHost.Log[EngineHost.Log.Count - 1]);
        }

        [Fact]
        public void OrthographicCameraMapsScreenToWorldAndBack()
        {
            Load("{'objects': [{'name': 'Cam', 'tag': 'MainCamera', 'position': [1, 0, -10], 'components': [{'type': 'Camera', 'orthographic': true, 'orthographicSize': 5}]}]}");
            Screen.width = 800;
            Screen.height = 600;
            Vector3 world = Camera.main.ScreenToWorldPoint(new Vector3(800, 450, 10));
            Assert.True((world - new Vector3(1 + 5 * 4 / 3f, 2.5f, 0)).magnitude < 1e-4f);
            Assert.True((Camera.main.WorldToScreenPoint(world) - new Vector3(800, 450, 10)).magnitude < 1e-3f);
        }
    }
}

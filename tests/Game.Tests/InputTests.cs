/*
 * Runs the player program on scene and input-script files from tests/Game.Tests/Input, or loads
 * small JSON scenes and sets the mouse directly. It checks drags, rejections, autoplay, pick
 * refining, pinching, helping-hand taps and touch phases through log lines and final positions.
 * The two probe components record what MTInputState and VirtualPlaneHelper publish, through
 * GEvents handlers.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Player;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // Records the touch phases of each TouchingStateChanged that MTInputState raises.
    public class TouchPhaseProbe : MonoBehaviour
    {
        public List<string> Seen = new List<string>();
        /// <summary>
        /// Each event adds one entry: the phases of all its touches, joined by commas.
        /// </summary>
        [GEvents.EventHandler] void OnTouching(MTInputState.TouchingStateChanged e) { Seen.Add(string.Join(",", e.Touches.Select(t => t.Phase))); }
    }

    // Records where VirtualPlaneHelper says the floor was touched.
    public class PlaneTouchProbe : MonoBehaviour
    {
        public List<Vector3> Seen = new List<Vector3>();
        [GEvents.EventHandler] void OnPlaneTouched(VirtualPlaneHelper.PlaneTouched e) { Seen.Add(e.PlaneWorldPoint); }
    }

    // The input jobs as the player runs them: scenes and input scripts in Input/ (screen = world + (512, 384)).
    [Collection("Engine")]
    public class InputTests
    {
        /// <summary>
        /// Builds "--time t scene" and puts "--input file" in front when an input script is given.
        /// Main must return 0.
        /// </summary>
        static void Play(string scene, string input, float time)
        {
            string dir = EngineCoreTests.RepoPath("tests", "Game.Tests", "Input");
            // Invariant culture makes 2.2 print with a dot whatever the machine's locale.
            var args = new[] { "--time", time.ToString(System.Globalization.CultureInfo.InvariantCulture), Path.Combine(dir, scene) };
            if (input != null) args = new[] { "--input", Path.Combine(dir, input) }.Concat(args).ToArray();
            Assert.Equal(0, Program.Main(args));
        }

        static bool Logged(string text) { return EngineHost.Log.Any(l => l.Contains(text)); }

        [Fact]
        public void MouseDragOfAppleIntoBasketIsCollected()
        {
            Play("drag.json", "drag-accept.input", 1);
            Assert.True(Logged("'collected'") && Logged("'drag perform'"));
            // After the drop, the apple rests in the basket at (200, 0, 0).
            Assert.Equal(new Vector3(200, 0, 0), GameObject.Find("Apple").transform.position);
        }

        [Fact]
        public void MouseDragOfAppleOntoPearBoxIsRejectedAndReturns()
        {
            Play("drag.json", "drag-reject.input", 2);
            Assert.True(Logged("'wrong item'") && Logged("'drag stop'") && !Logged("'collected'"));
            // The rejected apple returns to where it started, at (-200, 0, 0).
            Assert.Equal(new Vector3(-200, 0, 0), GameObject.Find("Apple").transform.position);
        }
    
        [Fact]
        public void AutoplayScriptDragsAppleIntoBasket()
        {
            // No input file is given, so the scene's own autoplay script does the drag.
            Play("autoplay.json", null, 2);
            Assert.True(Logged("'collected'"));
            Assert.Equal(new Vector3(200, 0, 0), GameObject.Find("Apple").transform.position);
        }

        [Fact]
        public void AutoplayStoppedAndPlayedAgainInOneFrameStillPlays()
        {
            EngineHost.Reset();
            Program.OpenLevels(EngineCoreTests.RepoPath("tests", "Game.Tests", "Input", "autoplay.json"));
            // One frame is stepped first so the scene's InputAutoPlayHelper exists before it is
            // found.
            EngineHost.Step(1f / 30f);
            var helper = Object.FindObjectOfType<InputAutoPlayHelper>();
            helper.StopScript();
            // Stop and play are called in the same frame, and the next 60 frames (2 s) must still
            // finish the drag.
            helper.PlayScript();
            EngineHost.Run(60, 1f / 30f);
            Assert.True(Logged("'collected'"));
        }

        [Fact]
        public void TouchOnTheFloorFollowsTheTiltedCamera()
        {
            // The camera at (0, 500, -500) is tilted 45° about x, so the ray through the screen
            // centre travels along (0, −0.707, 0.707). It reaches y = 0 after about 707 units, at
            // (0, 0, 0).
            var probe = EngineCoreTests.Load(@"{ 'objects': [ { 'name': 'Floor helper', 'components': [ { 'type': 'VirtualPlaneHelper' }, { 'type': 'PlaneTouchProbe' } ] },
                { 'name': 'Camera', 'tag': 'MainCamera', 'position': [0, 500, -500], 'rotation': [45, 0, 0], 'components': [ { 'type': 'Camera', 'orthographic': true, 'orthographicSize': 384 } ] },
                { 'name': 'Input', 'components': [ { 'type': 'TouchController' }, { 'type': 'MTInputState' } ] },
                { 'name': 'Floor', 'components': [ { 'type': 'VirtualPlane', 'PlaneWidth': 1024, 'PlaneLength': 1024 } ] } ] }")[0].GetComponent<PlaneTouchProbe>();
            EngineHost.SetMousePosition(512, 384);
            EngineHost.SetMouseButton(0, true);
            EngineHost.Run(2, 0.02f);
            // Two frames with the button held give one PlaneTouched event, and it is at the origin
            // to two decimals.
            Assert.Single(probe.Seen);
            Assert.Equal(0f, probe.Seen[0].magnitude, 2);
        }

        [Fact]
        public void DragFromClearPixelIsRefusedByTheRefiner()
        {
            Play("pick.json", "pick.input", 1);
            // Exactly one 'drag start' line is logged, and HalfMoon stays at y = 200.
            Assert.Single(EngineHost.Log.Where(l => l.Contains("'drag start'")));
            Assert.Equal(200f, GameObject.Find("HalfMoon").transform.position.y, 3);
        }

        [Fact]
        public void MouseAndHelpingHandFingersPinchThePictureLarger()
        {
            Play("pinch.json", "pinch.input", 2.2f);
            // After 2.2 s the picture's x scale must lie between 1.4 and 1.6.
            Assert.InRange(GameObject.Find("Picture").transform.localScale.x, 1.4f, 1.6f);
        }
    
        [Fact]
        public void HelpingHandTapOnBellReachesTheDrum()
        {
            Play("tap.json", null, 2);
            Assert.True(Logged("'hand started'") && Logged("'drum touched'") && Logged("'hand stopped'"));
        }

        [Fact]
        public void TouchHeldAndMovedIsBeganOnceThenUpdatedThenEnded()
        {
            var input = EngineCoreTests.Load(@"{ 'objects': [ { 'name': 'Input', 'components': [ { 'type': 'TouchController' }, { 'type': 'MTInputState' }, { 'type': 'TouchPhaseProbe' } ] } ] }")[0];
            EngineHost.SetMousePosition(100, 100);
            EngineHost.SetMouseButton(0, true);
            EngineHost.Run(1, 0.02f);
            EngineHost.SetMousePosition(150, 120);
            EngineHost.Run(2, 0.02f);
            EngineHost.SetMouseButton(0, false);
            EngineHost.Run(1, 0.02f);
            // Pressing gives Began. Each of the next two held frames gives Updated, including the
            // second one, where the mouse did not move. Releasing gives Ended.
            Assert.Equal(new[] { "Began", "Updated", "Updated", "Ended" }, input.GetComponent<TouchPhaseProbe>().Seen);
        }
    }
}

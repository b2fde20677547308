/*
 * Exercises event-point actions end to end. Each test builds objects from JSON scene text through
 * Load and starts actions, either by raising an EventPoint or by calling DoAction. It then
 * advances the engine with EngineHost.Step or Run at fixed 0.02 s frames and checks, in order, the
 * labels ActionProbe collected, along with transforms or other state. References such as
 * 'Hero:ActionUnityMessage#1' name an object and one of its components; the expected orders show
 * '#1' and '#2' picking the second and third component of that type. The Engine collection keeps
 * these tests from running in parallel, since they share static EngineHost and PlayerPrefs
 * settings.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // Records the messages that event-point actions (ActionUnityMessage) send to its object.
    public class ActionProbe : MonoBehaviour
    {
        /// <summary>
        /// Labels in arrival order; tests compare the whole list, so an extra or repeated call
        /// fails them.
        /// </summary>
        public List<string> Seen = new List<string>();
        void Arrived() { Seen.Add("arrived"); }
        void Tick() { Seen.Add("tick"); }
        void Done() { Seen.Add("done"); }
        /// <summary>
        /// The label carries the argument, so a broadcast of 2.5 shows up as "hit 2.5".
        /// </summary>
        void Hit(float power) { Seen.Add("hit " + power); }
    }

    // Event-point actions and the event sources that raise them.
    [Collection("Engine")]
    public class ActionTests
    {
        /// <summary>
        /// Wraps the given object entries in a scene document and returns element 0, the object the
        /// test acts on; other entries, such as Goal, are reached by name.
        /// </summary>
        static GameObject Load(string objects) { return EngineCoreTests.Load("{ 'objects': [ " + objects + " ] }")[0]; }

        /// <summary>
        /// Only ActionMoveTo has an OnComplete, so exactly one "arrived" is expected, and only once
        /// the 1 s move ends.
        /// </summary>
        [Fact]
        public void EventPointMovesTurnsAndScalesItsSenderThenCallsBack()
        {
            var hero = Load(@"{ 'name': 'Hero', 'components': [ { 'type': 'ActionProbe' },
                { 'type': 'ActionMoveTo', 'Destination': 'Goal', 'MoveTime': 1, 'OnComplete': { 'AttachedActions': [ 'Hero:ActionUnityMessage' ] } },
                { 'type': 'ActionRotateTo', 'Rotation': [0, 0, 90], 'MoveTime': 1 },
                { 'type': 'ActionScaleTo', 'TargetScale': [2, 3, 1], 'ScaleTime': 1 },
                { 'type': 'ActionUnityMessage', 'MethodName': 'Arrived' } ] },
                { 'name': 'Goal', 'position': [4, 2, 0] }");
            var point = new EventPoint();
            point.AttachedActions.AddRange(new ActionBase[] { hero.GetComponent<ActionMoveTo>(), hero.GetComponent<ActionRotateTo>(), hero.GetComponent<ActionScaleTo>() });
            point.Raise(hero);
            // 25 frames of 0.02 s make 0.5 s, half of each 1 s duration, so no callback yet.
            EngineHost.Run(25, 0.02f);
            Assert.Empty(hero.GetComponent<ActionProbe>().Seen);
            // 30 more frames bring the total to 1.1 s, past all three durations.
            EngineHost.Run(30, 0.02f);
            Assert.Equal(new[] { "arrived" }, hero.GetComponent<ActionProbe>().Seen);
            // Assert.Equal compares through Vector3.Equals, which is exact per component, so the
            // move must end exactly on Goal's [4, 2, 0], not merely within the tolerance of ==.
            Assert.Equal(new Vector3(4, 2, 0), hero.transform.position);
            Assert.Equal(90f, hero.transform.eulerAngles.z, 3);
            Assert.Equal(new Vector3(2, 3, 1), hero.transform.localScale);
        }

        /// <summary>
        /// Hero is the sender while the actions sit on Director; callbacks are expected at Hero's
        /// probe in finish order (0.2, 0.4, then 0.6 s) and none at Director's.
        /// </summary>
        [Fact]
        public void MoveTurnAndScaleOfTheSenderCallBackWithTheSender()
        {
            var director = Load(@"{ 'name': 'Director', 'components': [ { 'type': 'ActionProbe' },
                { 'type': 'ActionMoveTo', 'Destination': 'Goal', 'MoveTime': 0.2, 'OnComplete': { 'AttachedActions': [ 'Director:ActionUnityMessage' ] } },
                { 'type': 'ActionRotateTo', 'Rotation': [0, 0, 90], 'MoveTime': 0.4, 'OnComplete': { 'AttachedActions': [ 'Director:ActionUnityMessage#1' ] } },
                { 'type': 'ActionScaleTo', 'TargetScale': [2, 2, 1], 'ScaleTime': 0.6, 'OnComplete': { 'AttachedActions': [ 'Director:ActionUnityMessage#2' ] } },
                { 'type': 'ActionUnityMessage', 'MethodName': 'Arrived' }, { 'type': 'ActionUnityMessage', 'MethodName': 'Tick' },
                { 'type': 'ActionUnityMessage', 'MethodName': 'Done' } ] },
                { 'name': 'Hero', 'components': [ { 'type': 'ActionProbe' } ] }, { 'name': 'Goal', 'position': [4, 2, 0] }");
            var hero = GameObject.Find("Hero");
            var point = new EventPoint();
            // Keeps only the three timed actions, so the message components run only through the
            // OnComplete points.
            point.AttachedActions.AddRange(director.GetComponents<ActionBase>().Where(a => !(a is ActionUnityMessage)));
            point.Raise(hero);
            // 40 frames make 0.8 s, past the longest 0.6 s scale.
            EngineHost.Run(40, 0.02f);
            Assert.Equal(new[] { "arrived", "tick", "done" }, hero.GetComponent<ActionProbe>().Seen);
            Assert.Empty(director.GetComponent<ActionProbe>().Seen);
        }

        /// <summary>
        /// With Period 0 and Repeats 3, one tick is expected per frame: one Step gives one tick,
        /// and further frames stop at three.
        /// </summary>
        [Fact]
        public void TimerWithZeroPeriodTicksOncePerFrame()
        {
            var clock = Load(@"{ 'name': 'Clock', 'components': [ { 'type': 'ActionProbe' },
                { 'type': 'ActionStartTimer', 'Repeats': 3, 'Period': 0, 'OnTime': { 'AttachedActions': [ 'Clock:ActionUnityMessage' ] } },
                { 'type': 'ActionUnityMessage', 'MethodName': 'Tick' } ] }");
            clock.GetComponent<ActionStartTimer>().DoAction(clock);
            EngineHost.Step(0.02f);
            Assert.Single(clock.GetComponent<ActionProbe>().Seen);
            EngineHost.Run(5, 0.02f);
            Assert.Equal(3, clock.GetComponent<ActionProbe>().Seen.Count);
        }

        /// <summary>
        /// Clock sets no Repeats and ticks every 0.1 s; Alarm fires once at 0.35 s and stops Clock.
        /// Ticks at 0.1, 0.2 and 0.3 s are expected, none at 0.4, and the stop still raises OnDone.
        /// </summary>
        [Fact]
        public void TimerFiresThreeTimesAndStopsWhenTold()
        {
            var clock = Load(@"{ 'name': 'Clock', 'components': [ { 'type': 'ActionProbe' },
                { 'type': 'ActionStartTimer', 'Period': 0.1, 'OnTime': { 'AttachedActions': [ 'Clock:ActionUnityMessage' ] },
                    'OnDone': { 'AttachedActions': [ 'Clock:ActionUnityMessage#1' ] } },
                { 'type': 'ActionUnityMessage', 'MethodName': 'Tick' }, { 'type': 'ActionUnityMessage', 'MethodName': 'Done' } ] },
                { 'name': 'Alarm', 'components': [ { 'type': 'ActionStartTimer', 'Repeats': 1, 'Period': 0.35,
                    'OnTime': { 'AttachedActions': [ 'Alarm:ActionStopTimer' ] } },
                { 'type': 'ActionStopTimer', 'TargetObject': 'Clock' } ] }");
            clock.GetComponent<ActionStartTimer>().DoAction(clock);
            // Passes a null sender; the stop reaches Clock through its TargetObject.
            GameObject.Find("Alarm").GetComponent<ActionStartTimer>().DoAction(null);
            // 50 frames make 1 s, long after the stop, so any tick past the third would show.
            EngineHost.Run(50, 0.02f);
            Assert.Equal(new[] { "tick", "tick", "tick", "done" }, clock.GetComponent<ActionProbe>().Seen);
        }

        /// <summary>
        /// Resolves GameInfo in the local assembly and calls SetGameProgress with the integer 6,
        /// which GetGameProgress must then return.
        /// </summary>
        [Fact]
        public void CallMethodCallsAStaticMethodWithItsArgument()
        {
            var caller = Load(@"{ 'name': 'Caller', 'components': [ { 'type': 'ActionCallMethod',
                'UsedType': { 'AssemblyOfType': 'Local', 'TypeName': 'GameInfo' }, 'MethodName': 'SetGameProgress',
                'CallParameters': [ { 'Name': 'progress', 'ParameterType': 'Integer', 'IntParam': 6 } ] } ] }");
            // Setting FilePath drops the cached values, and the stub reads an empty file as no
            // keys, so the test starts from a blank store.
            PlayerPrefs.FilePath = System.IO.Path.GetTempFileName();
            caller.GetComponent<ActionCallMethod>().DoAction(caller);
            Assert.Equal(6, GameInfo.GetGameProgress());
            // The stub writes the file on every set, so the temp file now holds data and is
            // removed here.
            System.IO.File.Delete(PlayerPrefs.FilePath);
        }

        [Fact]
        public void CallMethodSetsAndCallsAnOverloadedMethod()
        {
            var caller = Load(@"{ 'name': 'Caller', 'components': [ { 'type': 'ActionCallMethod',
                'UsedType': { 'AssemblyOfType': 'Engine', 'TypeName': 'UnityEngine.Application' }, 'MethodName': 'LoadLevel',
                'CallParameters': [ { 'Name': 'name', 'ParameterType': 'String', 'StringParam': 'next' } ] } ] }").GetComponent<ActionCallMethod>();
            // Names map to their index, so "next" is index 1.
            EngineHost.LevelNames = new[] { "menu", "next" };
            int loaded = -1;
            // Replaces real loading with a capture of the requested index; -1 means no load
            // arrived.
            EngineHost.LevelLoader = level => loaded = level;
            caller.DoAction(caller.gameObject);
            // The assertion follows a Step, so the load may take effect on the next frame rather
            // than inside DoAction.
            EngineHost.Step(0.02f);
            Assert.Equal(1, loaded);
            // Switching to another method and back is expected to restore a single parameter
            // entry, with no leftover or duplicate entries.
            caller.SetMethod("OpenURL");
            caller.SetMethod("LoadLevel");
            Assert.Equal("LoadLevel", caller.MethodName);
            Assert.Single(caller.CallParameters);
        }

        /// <summary>
        /// The collider starts enabled, so the first check raises OnTrueAction ("tick"). Once
        /// ActionChangeColliderState sets it false, the same check raises OnFalseAction ("done").
        /// get_enabled is the getter method of the enabled property.
        /// </summary>
        [Fact]
        public void SplitActionsRaisesTheBranchOfAColliderBeingEnabled()
        {
            var box = Load(@"{ 'name': 'Box', 'components': [ { 'type': 'BoxCollider' }, { 'type': 'ActionProbe' },
                { 'type': 'ActionChangeColliderState', 'Enabled': false },
                { 'type': 'ActionSplitActions', 'ObjectClass': 'Box:BoxCollider', 'SplitCheckMethod': 'get_enabled',
                    'OnTrueAction': { 'AttachedActions': [ 'Box:ActionUnityMessage' ] }, 'OnFalseAction': { 'AttachedActions': [ 'Box:ActionUnityMessage#1' ] } },
                { 'type': 'ActionUnityMessage', 'MethodName': 'Tick' }, { 'type': 'ActionUnityMessage', 'MethodName': 'Done' } ] }");
            box.GetComponent<ActionSplitActions>().DoAction(box);
            box.GetComponent<ActionChangeColliderState>().DoAction(box);
            box.GetComponent<ActionSplitActions>().DoAction(box);
            Assert.Equal(new[] { "tick", "done" }, box.GetComponent<ActionProbe>().Seen);
        }

        /// <summary>
        /// The parent has no probe; the broadcast is expected to reach the child's Hit with the
        /// float 2.5.
        /// </summary>
        [Fact]
        public void BroadcastMessageReachesAChildWithItsArgument()
        {
            var parent = Load(@"{ 'name': 'Parent', 'components': [ { 'type': 'ActionUnityMessage', 'HowToSend': 'Broadcast',
                'MethodName': 'Hit', 'ParamType': 'Float', 'FloatParam': 2.5 } ],
                'children': [ { 'name': 'Child', 'components': [ { 'type': 'ActionProbe' } ] } ] }");
            parent.GetComponent<ActionUnityMessage>().DoAction(parent);
            Assert.Equal(new[] { "hit 2.5" }, parent.transform.Find("Child").GetComponent<ActionProbe>().Seen);
        }

        [Fact]
        public void AnimationPlayedToItsEndRaisesItsDonePoint()
        {
            var dancer = Load(@"{ 'name': 'Dancer', 'components': [ { 'type': 'ActionProbe' },
                { 'type': 'Animation', 'playAutomatically': false, 'clip': { '$animation': 'dance', 'length': 0.5 } },
                { 'type': 'ActionPlayAnimation', 'AnimationName': 'dance', 'OnAnimationDone': { 'AttachedActions': [ 'Dancer:ActionUnityMessage' ] } },
                { 'type': 'ActionUnityMessage', 'MethodName': 'Done' } ] }");
            dancer.GetComponent<ActionPlayAnimation>().DoAction(dancer);
            // 20 frames make 0.4 s, short of the 0.5 s clip, so nothing is raised yet.
            EngineHost.Run(20, 0.02f);
            Assert.Empty(dancer.GetComponent<ActionProbe>().Seen);
            // 10 more frames reach 0.6 s: the done point fires once and playback has stopped.
            EngineHost.Run(10, 0.02f);
            Assert.Equal(new[] { "done" }, dancer.GetComponent<ActionProbe>().Seen);
            Assert.False(dancer.animation.isPlaying);
        }

        /// <summary>
        /// The key is up for one frame, held for two, then released. Only one "done" is expected
        /// across the whole press, and the listener is also expected to log "Log: KEY !".
        /// </summary>
        [Fact]
        public void KeyPressRaisesOnKey()
        {
            var keys = Load(@"{ 'name': 'Keys', 'components': [ { 'type': 'ActionProbe' },
                { 'type': 'CInputKeyListener', 'Key': 'F5', 'OnKey': { 'AttachedActions': [ 'Keys:ActionUnityMessage' ] } },
                { 'type': 'ActionUnityMessage', 'MethodName': 'Done' } ] }");
            EngineHost.Step(0.02f);
            EngineHost.SetKey(KeyCode.F5, true);
            EngineHost.Step(0.02f);
            EngineHost.Step(0.02f);
            EngineHost.SetKey(KeyCode.F5, false);
            EngineHost.Step(0.02f);
            Assert.Equal(new[] { "done" }, keys.GetComponent<ActionProbe>().Seen);
            Assert.Contains("Log: KEY !", EngineHost.Log);
        }
    }
}

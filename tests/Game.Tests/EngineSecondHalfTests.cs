/*
 * Builds small scenes, from JSON or by hand, steps the engine with fixed time steps and checks the
 * log or the objects afterwards. The tests cover trigger entries as two colliders cross and come
 * back, capsule casts asked for through CapsuleCastHelper with results given to callbacks, and
 * animation-clip events routed through CAnimationEvents to a logging action. Make and MainCamera
 * only add objects, so the cast test resets the engine itself before using them.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // Physics, assets, audio, animation and saved prefs of the engine stand-in, through the game's scripts
    // (a sound's end: SoundTests; PlayerPrefs across a reload: GameInfoTests).
    [Collection("Engine")]
    public class EngineSecondHalfTests
    {
        /// <summary>
        /// The components are added at construction, and the position is set afterwards.
        /// </summary>
        static GameObject Make(string name, Vector3 position, params Type[] components)
        {
            var go = new GameObject(name, components);
            go.transform.position = position;
            return go;
        }

        static void MainCamera()
        {
            var camera = Make("Camera", new Vector3(0, 0, -10), typeof(Camera));
            // The "MainCamera" tag marks this camera as the main one. It sits 10 units back on z
            // and projects orthographically.
            camera.tag = "MainCamera";
            camera.GetComponent<Camera>().orthographic = true;
        }

        [Fact]
        public void TriggerEntersOncePerPassAsTwoObjectsPassAndComeBack()
        {
            // A is a trigger collider tagged Player. B's RedirectOnTrigger has Tag Player, so it
            // reacts only to Player-tagged objects. Each redirect runs its own object's
            // ActionToLog.
            var objects = EngineCoreTests.Load(@"{ 'objects': [
                { 'name': 'A', 'tag': 'Player', 'position': [-3, 0, 0], 'components': [ { 'type': 'BoxCollider', 'isTrigger': true },
                    { 'type': 'RedirectOnTrigger', 'OnTrigger': { 'AttachedActions': [ 'A:ActionToLog' ] } }, { 'type': 'ActionToLog', 'Text': 'A entered' } ] },
                { 'name': 'B', 'position': [3, 0, 0], 'components': [ { 'type': 'BoxCollider' },
                    { 'type': 'RedirectOnTrigger', 'Tag': 'Player', 'OnTrigger': { 'AttachedActions': [ 'B:ActionToLog' ] } }, { 'type': 'ActionToLog', 'Text': 'B entered' } ] } ] }");
            // There are 60 steps of 0.02 s. In the first 30, A moves +0.2 and B moves −0.2 per
            // step, so each travels 6 units: A goes from −3 to 3 and B from 3 to −3, crossing each
            // other. The last 30 steps bring them back.
            for (int i = 0; i < 60; i++)
            {
                float step = i < 30 ? 0.2f : -0.2f;
                objects[0].transform.position += new Vector3(step, 0, 0);
                objects[1].transform.position -= new Vector3(step, 0, 0);
                EngineHost.Step(0.02f);
            }
            // Entered again on the way back: the first pass's overlap ended (exit), staying in it entered nothing.
            Assert.Equal(2, EngineHost.Log.Count(l => l.EndsWith("'A entered'")));
            // Each side logs exactly two entries: one on the way out and one on the way back.
            Assert.Equal(2, EngineHost.Log.Count(l => l.EndsWith("'B entered'")));
        }

        [Fact]
        public void CapsuleCastFindsTheColliderUnderThePoint()
        {
            EngineHost.Reset();
            MainCamera();
            Make("Near", new Vector3(2, 0, 0), typeof(BoxCollider));
            Make("Far", new Vector3(40, 0, 0), typeof(BoxCollider));
            // Prepare is called after the camera and colliders exist and before the first step.
            CapsuleCastHelper.Prepare();
            EngineHost.Step(0.02f);
            Collider[] found = null;
            // The hits arrive in the callback, not as a return value, and the five frames that
            // follow give the cast time to report.
            CapsuleCastHelper.CastAt(new Vector3(1, 0, 0), 1f, hits => found = hits);
            EngineHost.Run(5, 0.02f);
            Assert.Equal(new[] { "Near" }, Array.ConvertAll(found, c => c.name));
            // Two casts asked for in one frame: each finds what is under its own point.
            Collider[] second = null;
            CapsuleCastHelper.CastAt(new Vector3(1, 0, 0), 1f, hits => found = hits);
            // Both casts are asked for before any step. Each callback must get only the hits at
            // its own point: (1, 0, 0) finds Near, and (40, 0, 0) finds Far.
            CapsuleCastHelper.CastAt(new Vector3(40, 0, 0), 1f, hits => second = hits);
            EngineHost.Run(10, 0.02f);
            Assert.Equal(new[] { "Near" }, Array.ConvertAll(found, c => c.name));
            Assert.Equal(new[] { "Far" }, Array.ConvertAll(second, c => c.name));
        }

        [Fact]
        public void AnimationEventReachesAnimationEventsOncePerLoop()
        {
            // The clip is 1 s long and loops, and it fires ANIMATION_EVENT with "step" at 0.5 s.
            // CAnimationEvents maps "step" to Walker's ActionToLog.
            var walker = EngineCoreTests.Load(@"{ 'objects': [ { 'name': 'Walker', 'components': [
                { 'type': 'Animation', 'clip': { '$animation': 'walk', 'length': 1, 'wrapMode': 'Loop',
                    'events': [ { 'time': 0.5, 'functionName': 'ANIMATION_EVENT', 'stringParameter': 'step' } ] } },
                { 'type': 'CAnimationEvents', 'EventEntries': [ { 'EventName': 'step',
                    'OnEvent': { 'AttachedActions': [ 'Walker:ActionToLog' ] } } ] },
                { 'type': 'ActionToLog', 'Text': 'footstep' } ] } ] }")[0];
            // 32 steps of 0.1 s make 3.2 s, which passes the event times 0.5, 1.5 and 2.5 but not
            // 3.5, so the log shows three footsteps.
            EngineHost.Run(32, 0.1f);
            Assert.Equal(3, EngineHost.Log.Count(l => l.EndsWith("'footstep'")));
            Assert.True(walker.animation.IsPlaying("walk"));
        }
    }
}

using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // Issue B: physics, assets, audio, animation and saved prefs of the engine stand-in, through the game's scripts.
    [Collection("Engine")]
    public class EngineSecondHalfTests
    {
        // Records the trigger and animation-event messages its object gets.
        public class Recorder : MonoBehaviour
        {
            public List<string> Seen = new List<string>();
            void OnTriggerEnter(Collider other) { Seen.Add("enter " + other.name); }
            void OnTriggerExit(Collider other) { Seen.Add("exit " + other.name); }
            void Footstep(string foot) { Seen.Add(foot); }
        }

        static GameObject Make(string name, Vector3 position, params Type[] components)
        {
            var go = new GameObject(name, components);
            go.transform.position = position;
            return go;
        }

        static void MainCamera()
        {
            var camera = Make("Camera", new Vector3(0, 0, -10), typeof(Camera));
            camera.tag = "MainCamera";
            camera.GetComponent<Camera>().orthographic = true;
        }

        [Fact]
        public void TriggerEntersAndExitsOnceAsTwoObjectsPass()
        {
            EngineHost.Reset();
            var a = Make("A", new Vector3(-3, 0, 0), typeof(BoxCollider), typeof(Recorder));
            var b = Make("B", new Vector3(3, 0, 0), typeof(BoxCollider), typeof(Recorder));
            a.GetComponent<BoxCollider>().isTrigger = true;
            for (int i = 0; i < 30; i++)
            {
                a.transform.position += new Vector3(0.2f, 0, 0);
                b.transform.position -= new Vector3(0.2f, 0, 0);
                EngineHost.Step(0.02f);
            }
            Assert.Equal(new[] { "enter B", "exit B" }, a.GetComponent<Recorder>().Seen);
            Assert.Equal(new[] { "enter A", "exit A" }, b.GetComponent<Recorder>().Seen);
        }

        [Fact]
        public void CapsuleCastFindsTheColliderUnderThePoint()
        {
            EngineHost.Reset();
            MainCamera();
            Make("Near", new Vector3(2, 0, 0), typeof(BoxCollider));
            Make("Far", new Vector3(40, 0, 0), typeof(BoxCollider));
            CapsuleCastHelper.Prepare();
            EngineHost.Step(0.02f);
            Collider[] found = null;
            CapsuleCastHelper.CastAt(new Vector3(1, 0, 0), 1f, hits => found = hits);
            EngineHost.Run(5, 0.02f);
            Assert.Equal(new[] { "Near" }, Array.ConvertAll(found, c => c.name));
        }

        [Fact]
        public void RaycastPicksTheNearestTexturedElement()
        {
            EngineHost.Reset();
            MainCamera();
            EngineHost.BeginBuild();
            var far = Make("Far", new Vector3(0, 0, 5), typeof(TextureMouseInteraction));
            var near = Make("Near", new Vector3(20, 0, 1), typeof(TextureMouseInteraction));
            far.GetComponent<TextureMouseInteraction>().DefaultTexture = new Texture2D(100, 100);
            near.GetComponent<TextureMouseInteraction>().DefaultTexture = new Texture2D(40, 40);
            EngineHost.EndBuild();
            EngineHost.AddToScene(far, near);

            var ray = Camera.main.ScreenPointToRay(Camera.main.WorldToScreenPoint(new Vector3(30, 10, 0)));
            RaycastHit hit;
            Assert.True(Physics.Raycast(ray, out hit));
            Assert.Equal("Near", hit.collider.name);
            Assert.Equal(0.75f, hit.textureCoord.x, 3);
            Assert.Equal(new[] { "Near", "Far" }, Array.ConvertAll(Physics.RaycastAll(ray), h => h.collider.name));
            Assert.Equal(new Vector3(40, 40, 0), near.renderer.bounds.size);
        }

        [Fact]
        public void SoundStopsAfterItsClipLength()
        {
            EngineHost.Reset();
            var source = Make("Voice", Vector3.zero, typeof(AudioSource)).audio;
            source.clip = new AudioClip { length = 1f };
            source.Play();
            EngineHost.Run(45, 0.02f);
            Assert.True(source.isPlaying);
            EngineHost.Run(10, 0.02f);
            Assert.False(source.isPlaying);
        }

        [Fact]
        public void AnimationEventReachesAnimationEventsOncePerLoop()
        {
            var walker = EngineCoreTests.Load(@"{ 'objects': [ { 'name': 'Walker', 'components': [
                { 'type': 'Animation', 'clip': { '$animation': 'walk', 'length': 1, 'wrapMode': 'Loop',
                    'events': [ { 'time': 0.5, 'functionName': 'ANIMATION_EVENT', 'stringParameter': 'step' } ] } },
                { 'type': 'CAnimationEvents', 'EventEntries': [ { 'EventName': 'step',
                    'OnEvent': { 'AttachedActions': [ 'Walker:ActionUnityMessage' ] } } ] },
                { 'type': 'ActionUnityMessage', 'MethodName': 'Footstep', 'ParamType': 'String', 'StringParam': 'left' } ] } ] }")[0];
            var recorder = walker.AddComponent<Recorder>();
            EngineHost.Run(32, 0.1f);
            Assert.Equal(new[] { "left", "left", "left" }, recorder.Seen);
            Assert.True(walker.animation.IsPlaying("walk"));
        }

        [Fact]
        public void SavedProgressSurvivesAReload()
        {
            EngineHost.Reset();
            PlayerPrefs.FilePath = System.IO.Path.GetTempFileName();
            GameInfo.SetGameProgress(7);
            PlayerPrefs.FilePath = PlayerPrefs.FilePath;
            Assert.Equal(7, GameInfo.GetGameProgress());
            System.IO.File.Delete(PlayerPrefs.FilePath);
        }
    }
}

/*
 * Tests the sound system on a scene built from the Manager JSON: a registry with two entries, the
 * manager and two channels, plus whatever objects a test adds. Load joins the extra objects after
 * the manager, so callers pass text that starts with a comma or an empty string. Time advances in
 * 0.1 s steps, and the tests read the state of AudioSource or the playback through the Sounds
 * events.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The sound system (SoundManager2, SoundChannel2, SoundsRegistry, SoundSource2, the sound actions).
    [Collection("Engine")]
    public class SoundTests
    {
        /// <summary>
        /// The knock clip lasts 0.5 s and the tune clip 3 s; these lengths fix when a playback ends
        /// in the tests below.
        /// </summary>
        const string Manager = "{'name': 'Sounds', 'components': [{'type': 'SoundsRegistry', 'SoundEntries': [" +
            "{'Name': 'knock', 'Clips': [{'$clip': 'knock', 'length': 0.5}]}, {'Name': 'tune', 'Clips': [{'$clip': 'tune', 'length': 3}]}]}," +
            "{'type': 'SoundManager2'}, {'type': 'SoundChannel2', 'ChannelName': 'Music'}, {'type': 'SoundChannel2', 'ChannelName': 'Effects'}]}";

        // Loads the sound objects and the given ones.
        static void Load(string objects)
        {
            // The objects argument is appended directly after Manager inside the array, so it must
            // begin with ", " or be empty.
            EngineCoreTests.Load("{'objects': [" + Manager + objects + "]}");
        }

        [Fact]
        public void SoundSourceCallsBackAfterItsClipsLength()
        {
            Load(", {'name': 'Door', 'components': [{'type': 'SoundSource2', 'Channel': 'Effects', 'Sound': 'knock'}]}");
            // One step first lets the manager and channels start before anything is played.
            EngineHost.Step(0.1f);
            var source = GameObject.Find("Door").GetComponent<SoundSource2>();
            float end = -1;
            source.Play(() => end = Time.time);
            Assert.True(source.IsPlaying);
            EngineHost.Run(10, 0.1f);
            Assert.False(source.IsPlaying);
            // Play starts at about 0.1 s and the clip lasts 0.5 s, so the callback is expected
            // between 0.6 s and 0.8 s; the margin allows for the 0.1 s step size.
            Assert.InRange(end, 0.6f, 0.8f);
        }

        [Fact]
        public void AnimationEventPointsPlayThenStopASoundByName()
        {
            Load(", {'name': 'Bird', 'components': [" +
                "{'type': 'BoneAnimation', 'animationClips': [{'animationName': 'Fly', 'length': 1}]}," +
                "{'type': 'SoundAnimationController', 'SoundForClip': [{'Clip': {'$animation': 'Fly'}," +
                "  'OnPlay': {'AttachedActions': ['Bird:ActionPlaySound2']}, 'OnStop': {'AttachedActions': ['Bird:ActionStopSound2']}}]}," +
                "{'type': 'ActionPlaySound2', 'Channel': 'Effects', 'Sound': 'knock', 'Repeats': -1, 'OnSoundStoped': {'AttachedActions': ['Bird:ActionToLog']}}," +
                "{'type': 'ActionStopSound2', 'Sound': 'knock'}, {'type': 'ActionToLog', 'Text': 'knock stopped'}]}");
            // At 0.5 s the 1 s Fly clip is still playing, so knock is playing; by 1.5 s Fly has
            // ended and no sound is left.
            EngineHost.Run(5, 0.1f);
            var playing = (Sounds.ISoundPlaybackControl)GameObject.Find("Bird").GetComponent<ActionPlaySound2>();
            Assert.Equal("knock", Sounds.GetSoundInfo.Call(playing.CurrentSounds[0]).EntryName);
            EngineHost.Run(10, 0.1f);
            Assert.Empty(playing.CurrentSounds);
            Assert.Contains(EngineHost.Log, line => line.EndsWith("'knock stopped'"));
        }

        [Fact]
        public void LoudestChannelLowersAnotherChannelAndRestoresIt()
        {
            Load("");
            EngineHost.Step(0.1f);
            Sounds.StartSound.Call("Effects", "tune");
            EngineHost.Step(0.1f);
            AudioSource effects = GameObject.Find("Sounds").GetComponent<AudioSource>();
            // Making Music the loudest channel lowers the other channel's source to 0.15, and
            // passing null restores it to 1.
            Sounds.SetLoudestChannel.Call("Music");
            Assert.Equal(0.15f, effects.volume, 3);
            Sounds.SetLoudestChannel.Call(null);
            Assert.Equal(1f, effects.volume, 3);
        }

        [Fact]
        public void APlaybackIsStartedOnceAndItsPitchLeavesTheEntrysPitch()
        {
            Load("");
            EngineHost.Step(0.1f);
            int started = 0;
            var subscriber = GEvents.I.Subscribe<Sounds.SoundStarted>(ev => started++);
            var knock = new Sounds.StartSound { Channel = "Effects", Sound = "knock" };
            // The start returns a GuidWrapper; its parameters control sets this playback's pitch
            // to 2.
            Sounds.GetSoundParametersControl.Call(GEvents.FuncEvent<Sounds.StartSound, GuidWrapper>.Call(knock)).Pitch = 2f;
            AudioSource effects = GameObject.Find("Sounds").GetComponent<AudioSource>();
            Assert.Equal(2f, effects.pitch);
            // After 1 s the 0.5 s knock has ended, and starting it again from the same request
            // must play at pitch 1 again, with SoundStarted counted once for each start.
            EngineHost.Run(10, 0.1f);
            GEvents.FuncEvent<Sounds.StartSound, GuidWrapper>.Call(knock);
            EngineHost.Step(0.1f);
            subscriber.Unsubscribe();
            Assert.Equal(1f, effects.pitch);
            Assert.Equal(2, started);
        }
    }
}

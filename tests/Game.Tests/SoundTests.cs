using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // Issue H: the sound system (SoundManager2, SoundChannel2, SoundsRegistry, SoundSource2, the sound actions).
    [Collection("Engine")]
    public class SoundTests
    {
        const string Manager = "{'name': 'Sounds', 'components': [{'type': 'SoundsRegistry', 'SoundEntries': [" +
            "{'Name': 'knock', 'Clips': [{'$clip': 'knock', 'length': 0.5}]}, {'Name': 'tune', 'Clips': [{'$clip': 'tune', 'length': 3}]}]}," +
            "{'type': 'SoundManager2'}, {'type': 'SoundChannel2', 'ChannelName': 'Music'}, {'type': 'SoundChannel2', 'ChannelName': 'Effects'}]}";

        [Fact]
        public void SoundSourceCallsBackAfterItsClipsLength()
        {
            EngineCoreTests.Load("{'objects': [" + Manager + ", {'name': 'Door', 'components': [{'type': 'SoundSource2', 'Channel': 'Effects', 'Sound': 'knock'}]}]}");
            EngineHost.Step(0.1f);
            var source = GameObject.Find("Door").GetComponent<SoundSource2>();
            float end = -1;
            source.Play(() => end = Time.time);
            Assert.True(source.IsPlaying);
            EngineHost.Run(10, 0.1f);
            Assert.False(source.IsPlaying);
            Assert.InRange(end, 0.6f, 0.8f);
        }
    }
}

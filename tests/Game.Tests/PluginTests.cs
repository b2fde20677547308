using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Tornevio.Serialization;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The plugin stand-ins, through the game's own users of them.
    [Collection("Engine")]
    public class PluginTests
    {
        [Fact]
        public void MoveArrivesAtItsTargetAndCallsBackOnce()
        {
            EngineHost.Reset();
            var ball = new GameObject("Ball");
            int done = 0;
            // A move of 10 units over Time 1 s; the callback counts how many times the move
            // reports being done.
            Singleton<iTweenGlobal>.Instance.MoveTo(ball, new Vector3(10, 0, 0), new TweenData { Time = 1f }, () => done++);
            // 25 steps of 0.02 s make 0.5 s, so x should be near the halfway point of 5, and the
            // callback has not fired yet.
            EngineHost.Run(25, 0.02f);
            Assert.InRange(ball.transform.position.x, 4f, 6f);
            Assert.Equal(0, done);
            // After 40 more steps (1.3 s in all), the ball must sit exactly at the target, the
            // callback must have fired once, and no tween may remain on the ball.
            EngineHost.Run(40, 0.02f);
            Assert.Equal(new Vector3(10, 0, 0), ball.transform.position);
            Assert.Equal(1, done);
            Assert.Equal(0, iTween.Count(ball));
        }

        [Fact]
        public void PingPongWalkReachesThePathEndAndTurnsBack()
        {
            EngineHost.Reset();
            var end = new GameObject("End");
            end.transform.position = new Vector3(10, 0, 0);
            var walker = new GameObject("Walker", typeof(PathWalker));
            var path = walker.GetComponent<PathWalker>();
            path.WayPoints = new List<Transform> { new GameObject("Start").transform, end.transform };
            // At speed 10 the 10-unit path takes 1 s, so 80 steps of 0.02 s (1.6 s) reach the end
            // and then walk back about 0.6 s, ending near x = 4.
            path.Speed = 10f;
            path.LoopType = iTween.LoopType.pingPong;
            var xs = new List<float>();
            for (int i = 0; i < 80; i++)
            {
                EngineHost.Step(0.02f);
                xs.Add(walker.transform.position.x);
            }
            Assert.Equal(10f, xs.Max(), 3);
            Assert.InRange(xs[79], 4f, 6f);
            Assert.True(xs[79] < xs[78]);
            // On the way back the walker faces the other way, so its right vector points along -x.
            Assert.Equal(-1f, walker.transform.right.x, 3);
        }

        [Fact]
        public void ConsolePageCompleteEndsThePage()
        {
            int port = GameInfoTests.FreePort();
            // The console reads its port from CUDLR_PORT, so a free port is set before the objects
            // are built; the finally block clears it for the tests that follow.
            Environment.SetEnvironmentVariable("CUDLR_PORT", port.ToString());
            try
            {
                EngineHost.Reset();
                GameInfoTests.Build(go => go.AddComponent<InitDebug>().DebugIsEnabled = true);
                // A Page with an AutoSubscriber, so that the page.complete console command reaches
                // a page that has subscribed.
                GameInfoTests.Build(go => go.AddComponent<Page>().gameObject.AddComponent<AutoSubscriber>());
                EngineHost.Step(0.02f);
                using (var client = new HttpClient())
                {
                    var reply = client.GetStringAsync("http://localhost:" + port + "/console/run?command=page.complete");
                    // The HTTP request runs asynchronously while the engine steps; the reply is
                    // expected to carry the log lines the command produced.
                    GameInfoTests.RunUntil(() => reply.IsCompleted);
                    Assert.Contains("Page 0: the game is done", reply.Result);
                    Assert.Contains("Send Page.GameIsDone event", reply.Result);
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("CUDLR_PORT", null);
            }
        }

        [Fact]
        public void JsonRoundTripKeepsASerializableClass()
        {
            var chains = new ChainsHolder();
            chains.AddChain(new List<ChainDescriptor> { new ChainDescriptor { Index = 3, Position = new Vector3(1, 2, 3) } });
            // Vector3 is written as an object with x, y and z fields, and each float is written
            // with a decimal point.
            string json = JsonSerializer.Serialize(chains);
            Assert.Equal("{\"Holder\":[{\"Chain\":[{\"Index\":3,\"Position\":{\"x\":1.0,\"y\":2.0,\"z\":3.0}}]}]}", json);
            // A different deserializer reads the JSON back, so the test checks that the two agree
            // on the format.
            var back = DefaultSerializer.Instance.Deserialize<ChainsHolder>(json);
            Assert.Equal(3, back.Holder[0].Chain[0].Index);
            Assert.Equal(new Vector3(1, 2, 3), back.Holder[0].Chain[0].Position);
        }
    }
}

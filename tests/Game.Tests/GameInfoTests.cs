/*
 * Starts the local game server in-process on a free loopback port and points the client's
 * ServerUrl at it. The engine is then stepped in real time until a condition holds, to show that
 * the video button stays disabled until settings and the network arrive. A separate test writes
 * the game progress to PlayerPrefs at a temporary file path and reads it back.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using GameServer;
using QUADARIO.ClientServer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    [Collection("Engine")]
    public class GameInfoTests
    {
        // The game's server stand-in in-process on a free loopback port, and the client pointed at it.
        internal static StandInServer StartServer()
        {
            EngineHost.Reset();
            var server = new StandInServer(FreePort());
            server.Start();
            // This URL is set on the ServerInteraction singleton before any scene object is built.
            Singleton<ServerInteraction>.Instance.ServerUrl = server.Url;
            return server;
        }

        /// <summary>
        /// Binding to port 0 lets the OS pick a free port, which is read and then released for the
        /// server to use.
        /// </summary>
        internal static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>
        /// Each pass steps the engine by 0.02 s and sleeps 2 ms so background work can progress.
        /// After 20 s of wall time the loop gives up without failing, and the caller's assertion
        /// decides the outcome.
        /// </summary>
        internal static void RunUntil(Func<bool> done)
        {
            var clock = Stopwatch.StartNew();
            while (!done() && clock.ElapsedMilliseconds < 20000)
            {
                EngineHost.Step(0.02f);
                System.Threading.Thread.Sleep(2);
            }
        }

        // A scene object with its components, in the scene once they are all on it (as the scene loader does).
        internal static GameObject Build(Action<GameObject> setup)
        {
            // The object is built between BeginBuild and EndBuild, then added to the scene, so it
            // enters the scene with all three components present.
            EngineHost.BeginBuild();
            var go = new GameObject("object");
            setup(go);
            EngineHost.EndBuild();
            EngineHost.AddToScene(go);
            return go;
        }

        [Fact]
        public void YoutubeButtonIsGreyedUntilSettingsAndNetworkCome()
        {
            using (StartServer())
            {
                var button = Build(go =>
                {
                    go.AddComponent<MeshRenderer>();
                    go.AddComponent<BoxCollider>();
                    go.AddComponent<ButtonShowYoutube>();
                }).GetComponent<ButtonShowYoutube>();
                // Right after the object is built, before any step, the button is disabled.
                Assert.False(button.IsEnabled);
                RunUntil(() => button.IsEnabled);
                Assert.True(button.IsEnabled);
            }
        }

        [Fact]
        public void ProgressIsKeptAcrossARestart()
        {
            var saved = PlayerPrefs.FilePath;
            // A fresh temporary file keeps the real prefs untouched. The finally block deletes it
            // and restores the saved path.
            PlayerPrefs.FilePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
            try
            {
                GameInfo.SetGameProgress(4);
                // The same path is assigned again to model the restart, before the progress is
                // read back.
                PlayerPrefs.FilePath = PlayerPrefs.FilePath;
                Assert.Equal(4, GameInfo.GetGameProgress());
            }
            finally
            {
                File.Delete(PlayerPrefs.FilePath);
                PlayerPrefs.FilePath = saved;
            }
        }
    }
}

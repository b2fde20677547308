using System.Collections.Generic;
using System.IO;
using System.Linq;
using GameServer;
using Player;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // Other games, the panel and the rate window against the game server's stand-in, with the scenes of scenes/othergames.
    [Collection("Engine")]
    public class OtherGamesTests
    {
        // The scenes of scenes/othergames: their Resources serve Resources.Load.
        static string ScenesDir()
        {
            var dir = EngineCoreTests.RepoPath("scenes", "othergames");
            // Installing the loader here means any caller of ScenesDir, even one that only wants
            // the path, also sets where Resources.Load reads from.
            EngineHost.ResourceLoader = new SceneFile(dir).LoadResource;
            return dir;
        }

        static void LoadScene(string name)
        {
            Player.Program.OpenLevels(Path.Combine(ScenesDir(), name + ".json"));
        }

        static void Click(float x, float y)
        {
            // The button is held for exactly one 0.02 s step, then 60 more steps (1.2 s) let
            // tweens and server replies settle before the caller asserts.
            EngineHost.SetMousePosition(x, y);
            EngineHost.SetMouseButton(0, true);
            EngineHost.Step(0.02f);
            EngineHost.SetMouseButton(0, false);
            EngineHost.Run(60, 0.02f);
        }

        static bool Logged(string text) { return EngineHost.Log.Any(l => l.Contains(text)); }

        static List<OtherGamesDataProvider2.GameEntry> LoadGamesList()
        {
            List<OtherGamesDataProvider2.GameEntry> games = null;
            // The subscription is made before the query so the FinishInitializeData event cannot
            // be missed; the handler captures the entries into the local variable.
            var subscriber = GEvents.I.Subscribe<OtherGamesEvents2.FinishInitializeData>(ev => games = ev.GameEntries);
            ScenesDir();
            // Touch creates the singleton before QueryGamesList is called.
            Singleton<OtherGamesDataProvider2>.Touch();
            OtherGamesDataProvider2.QueryGamesList();
            GameInfoTests.RunUntil(() => Singleton<OtherGamesDataProvider2>.Instance.IsReady);
            // Process runs only after the provider reports IsReady, and the finished list arrives
            // through the event subscribed above, not as a return value.
            Singleton<OtherGamesDataProvider2>.Instance.Process();
            GameInfoTests.RunUntil(() => games != null);
            // Unsubscribing keeps later tests from writing into this closed-over variable.
            subscriber.Unsubscribe();
            return games;
        }

        [Fact]
        public void GamesListEndsInIconsWhoseCrcMatched()
        {
            using (GameInfoTests.StartServer())
            {
                var games = LoadGamesList();
                Assert.Equal(new[] { "The Turnip", "Three\nBears", "Gingerbread Man" }, games.Select(g => g.Title));
                // Each icon that passed its CRC check is loaded as a texture that the test expects
                // to be 1 pixel wide.
                Assert.All(games, g => Assert.Equal(1, g.Texture.width));
            }
        }

        [Fact]
        public void IconWithBadCrcIsRefused()
        {
            using (var server = GameInfoTests.StartServer())
            {
                // Marking the icon as damaged makes the server send content whose CRC does not
                // match, so only that game's texture stays null and the other two still load.
                server.DamagedContent.Add("icons/bears.png");
                var games = LoadGamesList();
                Assert.Null(games.Single(g => g.Uid == "bears").Texture);
                Assert.Equal(2, games.Count(g => g.Texture != null));
            }
        }

        [Fact]
        public void TapOnIconOpensItsUrlOnlyAfterTheParentalGatePasses()
        {
            using (var server = GameInfoTests.StartServer())
            {
                LoadScene("other-games");
                // Icon objects are named by index and title, and they appear only after the
                // server's list and icons have come in, so the test waits for them.
                GameInfoTests.RunUntil(() => GameObject.Find("0 Icon - The Turnip") != null);
                Assert.Equal("new", GameObject.Find("0 Icon - The Turnip").transform.Find("Status").renderer.material.mainTexture.name);
                Assert.Equal("soon", GameObject.Find("2 Icon - Gingerbread Man").transform.Find("Status").renderer.material.mainTexture.name);
                Click(373, 395);
                // The first click lands on the icon and opens the gate; at this point no URL may
                // be opened.
                Assert.True(Singleton<ParentalControl2>.Instance.IsOpened);
                Assert.False(Logged("OpenURL"));
                Click(612, 284); // the answer 3
                Assert.True(Logged("OpenURL: " + server.Url + "/store/turnip"));
            }
        }

        [Fact]
        public void ServerCommandOpensTheOtherGamesPanel()
        {
            using (var server = GameInfoTests.StartServer())
            {
                // With no menu shows before the rate window and one advert per show, the first
                // menu display makes the server send the command that opens the panel.
                server.MenuShowsBeforeRate = 0;
                server.MenuShowsPerAdvert = 1;
                LoadScene("menu");
                GameInfoTests.RunUntil(() => Singleton<OtherGamesPanel2>.Instance.TotalIcons == 3);
                Assert.True(Singleton<OtherGamesPanel2>.Instance.IsOpened);
                // The panel must also be the window that OpenedWindowManager has registered as
                // current, not only open on its own.
                Assert.Same(Singleton<OtherGamesPanel2>.Instance, Singleton<OpenedWindowManager>.Instance.CurrentWindow);
            }
        }

        // Each display of the menu (the first, and a return to it) tells the server once.
        [Fact]
        public void RateChoiceReachesTheServer()
        {
            using (var server = GameInfoTests.StartServer())
            {
                server.MenuShowsBeforeRate = 1;
                LoadScene("menu");
                EngineHost.Step(0.02f);
                System.Threading.Thread.Sleep(300); // the first answers (the ping's too) come in together
                GameInfoTests.RunUntil(() => Singleton<RateApplicationControl>.Instance.IsVisible);
                // Screen point of the window's Rated button; choosing it both opens the store's
                // rate URL and posts the choice.
                Click(712, 384); // Rated
                GameInfoTests.RunUntil(() => server.Requests.Any(r => r.Contains("/RateApp/rateChoice")));
                Assert.True(Logged("OpenURL: " + server.Url + "/store/rate"));
                Assert.Contains(server.Requests, r => r.StartsWith("POST /RateApp/rateChoice {\"Value\":\"Rated\"}"));
                // Reloading level 0 shows the menu a second time, so the server must have been
                // told twice in all.
                Application.LoadLevel(0);
                GameInfoTests.RunUntil(() => EngineHost.Log.Count(l => l.Contains("Server message MainMenu/show")) == 2);
                Assert.Equal(2, server.Requests.Count(r => r.StartsWith("POST /MainMenu/show")));
            }
        }
    }
}

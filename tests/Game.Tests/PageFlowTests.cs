/*
 * Plays the page flow from the JSON scenes in Pages/, either through Program.Main with a scripted
 * input file or through Program.OpenLevels driven frame by frame. Time runs at 30 frames per
 * second in Play and Click, so the durations in the tests map directly to frame counts. Objects
 * are located with Get, which splits a path into a root name and the rest, and the tests assert on
 * log lines, active states and progress text. Open resets the engine and sets game progress to 1
 * before each run, so no page state carries over between tests.
 */
using System;
using System.IO;
using System.Linq;
using Player;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The page flow, played from the scenes in Pages/ (screen = world + (512, 384)): page1 is a hidden
    // objects page, page2 a page of two stars with a hint hand, built from event points.
    [Collection("Engine")]
    public class PageFlowTests
    {
        static string Dir { get { return EngineCoreTests.RepoPath("tests", "Game.Tests", "Pages"); } }

        // Loads the levels as the player does.
        static void Open(params string[] levels)
        {
            EngineHost.Reset();
            // Progress starts at 1 so every test sees the same set of reachable pages.
            GameInfo.SetGameProgress(1);
            Program.OpenLevels(levels.Select(l => Path.Combine(Dir, l + ".json")).ToArray());
        }

        /// <summary>
        /// Seconds are rounded to whole frames of 1/30 s; for example, 1.5 s becomes 45 frames and
        /// 2.5 s becomes 75 frames.
        /// </summary>
        static void Play(float seconds) { EngineHost.Run((int)Math.Round(seconds * 30), 1f / 30f); }

        static void Click(float x, float y)
        {
            EngineHost.SetMousePosition(x, y);
            EngineHost.SetMouseButton(0, true);
            // Unlike the other test classes, this Click advances only two frames, one pressed and
            // one released, so effects with a delay need a Play afterwards.
            EngineHost.Step(1f / 30f);
            EngineHost.SetMouseButton(0, false);
            EngineHost.Step(1f / 30f);
        }

        static bool Logged(string text) { return EngineHost.Log.Any(l => l.Contains(text)); }

        // Finds inactive objects too: the root by name, then the path below it.
        static GameObject Get(string path)
        {
            // At most two parts: "Page Rig/Teller/Bubble" gives the root "Page Rig" and the child
            // path "Teller/Bubble", so only the root has to be found by GameObject.Find.
            string[] parts = path.Split(new[] { '/' }, 2);
            Transform root = GameObject.Find(parts[0]).transform;
            return parts.Length == 1 ? root.gameObject : root.Find(parts[1]).gameObject;
        }

        static bool Active(string path) { return Get(path).activeInHierarchy; }

        [Fact]
        public void PlayerRunGoesFromTheMenuToPageOneAndWhenItsGameIsDoneToPageTwo()
        {
            // The prefs file holds GameProgress 1, and the run is expected to raise it to 2 once
            // page 1's game is done.
            string prefs = Path.GetTempFileName();
            File.WriteAllText(prefs, "{ \"GameProgress\": 1 }");
            var levels = new[] { "menu", "page1", "page2" }.Select(l => Path.Combine(Dir, l + ".json"));
            // The run lasts 11 s of game time with clicks replayed from run.input; the level paths
            // follow the options, so menu is level 0, page1 level 1 and page2 level 2.
            var args = new[] { "--time", "11", "--prefs", prefs, "--input", Path.Combine(Dir, "run.input") }.Concat(levels).ToArray();
            Assert.Equal(0, Program.Main(args));
            File.Delete(prefs);
            // These lines must all appear in the log; each one is passed as the failure message so
            // a failing assertion names the missing step.
            foreach (string line in new[] { "Page 0: faded in", "Page 0: activate scene 1", "Page 0: faded out", "Page 1: faded in",
                "Page 1: the game is done", "Page 1: activate scene 2", "Page 2: faded in" })
                Assert.True(Logged(line), line);
            Assert.Equal(2, Application.loadedLevel);
            Assert.Equal(2, GameInfo.GetGameProgress());
        }

        [Fact]
        public void MenuLocksPaidPagesAndGreysPagesNotReachedAndATapOnPageOneLoadsIt()
        {
            // the menu (page 0) at build index 3, opened by a loader at level 0
            Open("loader", "page1", "page2", "menu");
            Play(1.5f);
            // Page 4 shows the clone of its lock marker, while page 2 is not locked.
            Assert.True(Active("Pages/Button Page 4/Lock(Clone)") && !Get("Pages/Button Page 2").GetComponent<PageSwitcher>().IsLocked());
            // Screen x 407 is world x -105, because screen equals world plus (512, 384); the next
            // click is at world x -245.
            Click(407, 384);
            Click(267, 384);
            Play(1f);
            // After these two clicks the menu, at build index 3, is still the loaded level.
            Assert.Equal(3, Application.loadedLevel);
            // The tap at world x -315 is on page one's button and loads build index 1.
            Click(197, 384);
            Play(1f);
            Assert.Equal(1, Application.loadedLevel);
        }

        [Fact]
        public void TellersEndStartsTheHintHandWhichAClickStops()
        {
            Open("page2");
            // At 2.5 s the teller is still talking, so the hand has not started; one second later
            // the bubble is gone and the hand shows.
            Play(2.5f);
            Assert.True(Active("Page Rig/Teller/Bubble") && !Active("Hint/Hand"));
            Play(1f);
            Assert.True(!Active("Page Rig/Teller/Bubble") && Active("Hint/Hand"));
            // A click anywhere on the screen, here its corner, is enough to stop the hand.
            Click(0, 0);
            Assert.False(Active("Hint/Hand"));
        }

        [Fact]
        public void TapsOnStarsCountProgressToDoneRaiseTheNamedPageEventAndFadeTheScreen()
        {
            Open("page2");
            // Waiting 3.5 s lets the tale end before the stars are tapped, at world x -100 and
            // 100.
            Play(3.5f);
            Click(412, 384);
            Assert.Equal("1 / 2", GameObject.Find("Page Rig/Service/Progress").GetComponent<TextArea>().GetText());
            Click(612, 384);
            Assert.Equal("2 / 2", GameObject.Find("Page Rig/Service/Progress").GetComponent<TextArea>().GetText());
            Assert.True(Logged("'all stars'") && Logged("Page event 'Star tapped'"));
            // The 'a star' action is logged once for each tap, while 'all stars' comes only once
            // the count reaches the total.
            Assert.Equal(2, EngineHost.Log.Count(l => l.Contains("'a star'")));
            Play(1f);
            Assert.True(Logged("Page 0: faded out"));
        }

        [Fact]
        public void WithPageInputOffOnlyAcquiringObjectsAreTouched()
        {
            Open("page1");
            Play(3.5f);
            // With page input turned off, the tap on the page object below leaves progress at 0 /
            // 3, but the help icon at the top right still opens its bubble.
            PageInput.EnablePageInput.Call(new PageInput.EnablePageInput { Enable = false });
            Click(312, 384);
            Assert.Equal("0 / 3", Get("Page Rig/Service/Progress").GetComponent<TextArea>().GetText());
            Click(962, 54);
            Assert.True(Active("Page Rig/Help/Bubble"));
            Assert.Equal("Tap a bird when you see it.", Get("Page Rig/Help/Bubble").GetComponent<TextArea>().GetText());
        }

        [Fact]
        public void GameIsDoneHidesTheHintArrowAndAfterTheEndTaleLoadsTheNextPage()
        {
            Open("page1", "page2");
            Play(1f);
            GameObject arrow = Get("Arrow");
            // The tip's local y is expected between 1 and 50 while the hint arrow is showing.
            Assert.InRange(Get("Arrow/Tip").transform.localPosition.y, 1f, 50f);
            // Calling GameIsDone directly, without playing the game, deactivates the arrow
            // straight away.
            Page.GameIsDone.Call();
            Assert.False(arrow.activeSelf);
            // At 1.2 s the end tale is still running and page1 (level 0) is loaded; after one more
            // second page2 (level 1) is loaded.
            Play(1.2f);
            Assert.Equal(0, Application.loadedLevel);
            Play(1f);
            Assert.Equal(1, Application.loadedLevel);
        }

        [Fact]
        public void TellerIconTellsTheTaleAgain()
        {
            Open("page2");
            Play(3.5f);
            // The teller icon at world (-400, 300) tells the tale a second time, which gives two
            // 'the teller tells' log lines in all.
            Click(112, 684);
            Assert.True(Active("Page Rig/Teller/Bubble"));
            Assert.Equal(2, EngineHost.Log.Count(l => l.Contains("the teller tells")));
        }

        [Fact]
        public void AStepPastTheTotalShowsTheTotalAndEndsTheGame()
        {
            Open("page2");
            Play(3.5f);
            Click(412, 384);
            // The first star already counted 1, and a step of 2 would take the count to 3; the
            // text is expected to stop at the total of 2 and the game still ends.
            Get("Star2").GetComponent<ActionProgressStep>().Step = 2;
            Click(612, 384);
            Assert.Equal("2 / 2", Get("Page Rig/Service/Progress").GetComponent<TextArea>().GetText());
            Assert.True(Logged("'all stars'"));
        }

        [Fact]
        public void AOnePartTaleShowsItsTextAndItsHideCallsBack()
        {
            Open("page2");
            // The part is added before any frame runs, so the page starts with a tale of exactly
            // one part.
            Get("Page").GetComponent<PageInterfaceData>().MultipartTale.Add(new TellerControl.TalePart { Sound = "tale", Text = "tale" });
            Play(2f);
            Assert.Equal("Now count the stars.", Get("Page Rig/Teller/Bubble").GetComponent<TextArea>().GetText());
            bool hidden = false;
            // The callback is registered only after 2 s of play, while the bubble is shown, and it
            // must fire when the bubble hides within the next second.
            TellerControl.TaleEvent.Hide(() => hidden = true);
            Play(1f);
            Assert.True(hidden && !Active("Page Rig/Teller/Bubble"));
        }
    }
}

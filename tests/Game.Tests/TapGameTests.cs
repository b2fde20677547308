/*
 * Plays the tap mini-games from scenes/tapgames with scripted input, and drives the indicator
 * widgets directly from inline JSON scenes. Open reloads the scene with a fixed random seed and
 * waits out the teller, and Play feeds an InputScript frame by frame at 30 fps. Results are read
 * through the GetProgressInfo event, log counts and object transforms. Screen points are world
 * points plus (512, 384), so a tap at 332 is world x -180. The indicator tests count the triangles
 * of the progress mesh out of its 30 segments.
 */
using System;
using System.IO;
using System.Linq;
using Player;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The tap games, played by clicks in the scenes of scenes/tapgames (screen = world + (512, 384)),
    // and the rules of the indicator widgets.
    [Collection("Engine")]
    public class TapGameTests
    {
        // Loads the scene as the player does (level 1 is "end") and lets the teller's tale end.
        static void Open(string scene)
        {
            EngineHost.Reset();
            // A fixed seed keeps any random layout the same from run to run, so the fixed tap
            // points land on the same objects.
            UnityEngine.Random.seed = 0;
            Program.OpenLevels(EngineCoreTests.RepoPath("scenes", "tapgames", scene + ".json"), EngineCoreTests.RepoPath("scenes", "tapgames", "end.json"));
            // Four silent seconds let the teller's tale end before the first tap.
            Play("", 4);
        }

        // Input script lines separated by ';', for the seconds given.
        static void Play(string input, float seconds)
        {
            // Each ';'-separated part is one script line; an empty input gives a single empty
            // line.
            var script = new InputScript(input.Split(';'));
            // Frames are round(seconds × 30), and the script runs before each step, so 0.5 s is 15
            // frames.
            for (int i = 0; i < Math.Round(seconds * 30); i++)
            {
                script.BeforeFrame();
                EngineHost.Step(1f / 30f);
            }
        }

        static void Tap(int x, int y, float seconds) { Play("click " + x + " " + y, seconds); }

        static ProgressTextHelper.ProgressInfo Progress
        {
            // The progress is asked for fresh on each read, so it always reflects the current
            // frame.
            get { return GEvents.FuncEvent<ProgressTextHelper.GetProgressInfo, ProgressTextHelper.ProgressInfo>.Call(); }
        }

        static int Logged(string text) { return EngineHost.Log.Count(l => l.Contains(text)); }

        static Transform Find(string path) { return GameObject.Find(path).transform; }

        [Fact]
        public void MemoryTurnsBackAWrongPairHidesTheRightOnesAndEndsThePage()
        {
            Open("memory");
            // World x -180 and -60 are a wrong pair: after 2.5 s the cell is turned back to 180°
            // and nothing is counted.
            Tap(332, 384, 1.2f);
            Tap(452, 384, 2.5f);
            Assert.Equal(0, Progress.Processed);
            Assert.Equal(180f, Find("Memory/Cell-1 (cat)").eulerAngles.y, 1);
            // World x -60 and 60 match: progress becomes 1 and the matched cell is scaled to 0 on
            // x.
            Tap(452, 384, 1.2f);
            Tap(572, 384, 2);
            Assert.Equal(1, Progress.Processed);
            Assert.Equal(0f, Find("Memory/Cell-2 (cat)").localScale.x);
            Tap(332, 384, 1.2f);
            // The last pair, at -180 and 180, ends the page exactly once.
            Tap(692, 384, 1.5f);
            Assert.Equal(1, Logged("Page 0: the game is done"));
        }

        [Fact]
        public void MemoryIgnoresASecondTapOnACardStillTurningOpen()
        {
            Open("memory");
            // The second tap comes only 0.3 s after the first, while the card is still turning
            // open; it is ignored, so the later tap pairs with this card.
            Tap(452, 384, 0.3f);
            Tap(452, 384, 1.2f);
            Tap(572, 384, 2);
            Assert.Equal(1, Progress.Processed);
        }

        [Fact]
        public void CardsCountAPairNotAMismatchAndTheLastPairEndsTheGame()
        {
            Open("cards");
            // A mismatch logs 'no pair' once and counts nothing.
            Tap(212, 384, 0.5f);
            Tap(412, 384, 3);
            Assert.True(Progress.Processed == 0 && Logged("'no pair'") == 1);
            Tap(212, 384, 0.5f);
            Tap(812, 384, 1);
            Tap(212, 384, 0.2f);   // the found pair, fading out, is not counted again
            Tap(812, 384, 1);
            Assert.Equal(1, Progress.Processed);
            // After the pair is found, the two hands sit at world x -100 and 100, checked in
            // either order.
            Assert.Equal(new[] { -100f, 100f }, new[] { Find("Hand1").position.x, Find("Hand2").position.x }.OrderBy(x => x));
            Tap(412, 384, 0.5f);
            Tap(612, 384, 3);
            // The last pair logs 'all done' once and Moon2 no longer exists.
            Assert.True(Logged("'all done'") == 1 && GameObject.Find("Moon2") == null);
        }

        [Fact]
        public void BirdsWithTheSameBubbleFlyAwayOthersHideTheirBubbles()
        {
            Open("birds");
            Tap(212, 284, 0.5f);
            Tap(412, 284, 1.5f);
            Assert.Equal(0, Progress.Processed);
            // After the non-matching pair, the first bird's bubble has been faded to alpha 0.
            Assert.Equal(0f, GameObject.Find("Bubble 1 - sun").GetComponent<exSprite>().color.a);
            Tap(412, 284, 0.5f);
            Tap(612, 284, 1.5f);
            Assert.Equal(1, Progress.Processed);
            Tap(212, 284, 0.5f);
            Tap(812, 284, 3);
            Assert.True(Logged("'all done'") == 1 && GameObject.Find("Bird4") == null);
        }

        [Fact]
        public void PathStepsTappedInOrderWalkTheHedgehogAndDrawLines()
        {
            Open("path");
            Tap(762, 284, 0.5f);
            // A stone tapped out of order logs 'wrong stone' once and does not count.
            Assert.True(Progress.Processed == 0 && Logged("'wrong stone'") == 1);
            Tap(262, 284, 1);
            Tap(512, 484, 1);
            Assert.Equal(2, Progress.Processed);
            Tap(762, 284, 2);
            Assert.Equal(1, Logged("'path done'"));
            // After the path is done the hedgehog stands at the last stone's world position, and
            // Path holds 2 drawn lines between the 3 stones.
            Assert.Equal(new Vector3(250, -120, -1), Find("Hedgehog").position);
            Assert.Equal(2, Find("Path").childCount);
        }

        [Fact]
        public void HiddenObjectsFoundCountExcludedOnesAreFoundAndAllFoundEndsThePage()
        {
            Open("hidden");
            // The tap near the bottom counts nothing, while the total stays 3.
            Tap(512, 100, 0.5f);
            Assert.True(Progress.Processed == 0 && Progress.Total == 3);
            Tap(212, 384, 1.5f);
            Assert.Equal(1, Progress.Processed);
            // Finding the object fades Shown in to full alpha.
            Assert.Equal(1f, GameObject.Find("Shown").GetComponent<exSprite>().color.a);
            Tap(412, 384, 0.5f);
            Tap(812, 384, 0.5f);
            Assert.Equal(1, Logged("Page 0: the game is done"));
        }

        [Fact]
        public void MatchThePlaceCountsTheRightPlaceOnlyAndTheLastItemEndsIt()
        {
            Open("place");
            Tap(512, 234, 0.3f);
            Tap(812, 234, 1.5f);
            // After this first pair, progress is 1 and 'wrong place' has been logged once; Egg2 is
            // scaled to zero.
            Assert.True(Progress.Processed == 1 && Logged("'wrong place'") == 1);
            Assert.Equal(Vector3.zero, Find("Egg2").localScale);
            Tap(212, 234, 1.5f);
            Tap(512, 234, 2);
            Assert.Equal(1, Logged("'all done'"));
            // A tap after the game is done leaves progress at 3.
            Tap(512, 234, 0.5f);
            Assert.Equal(3, Progress.Processed);
        }

        /// <summary>
        /// Presses at x, then moves six times between x + 100 and x with a zero wait after each,
        /// and releases at x, all over 0.5 s; for x = 712 the moves go 812, 712, 812, 712, 812,
        /// 712.
        /// </summary>
        static void Rub(int x) { Play("down " + x + " 384;wait 0" + string.Concat(Enumerable.Range(0, 6).Select(i => ";move " + (x + 100 * ((i + 1) % 2)) + " 384;wait 0")) + ";up " + x + " 384", 0.5f); }

        [Fact]
        public void EraserWrongContourFailsRightOneWinsAndTimeOutFails()
        {
            Open("eraser");
            Rub(712);
            Assert.Equal(1, Logged("'wrong contour erased'"));
            Assert.Equal(1f, Find("Wrong/Clip").localScale.y);
            Rub(312);
            Assert.Equal(1, Logged("'right contour erased'"));
            // After the right contour wins, 8 more seconds pass without a time out.
            Play("", 8);
            Assert.Equal(0, Logged("'time out'"));
            // Reloading the scene and rubbing nothing for 8.5 s does give the time out, and the
            // right contour's collider is turned off.
            Open("eraser");
            Play("", 8.5f);
            Assert.True(Logged("'time out'") == 1 && !Find("Right").collider.enabled);
        }

        [Fact]
        public void GaugeRisesWithTapsDecaysWithoutAndFullEndsIt()
        {
            Open("gauge");
            var game = GameObject.Find("Doll").GetComponent<SimpleIndicatorGame>();
            // Four taps a quarter second apart raise AnimationTime above 0.1, and one idle second
            // lets it fall.
            for (int i = 0; i < 4; i++) Tap(512, 284, 0.25f);
            float raised = game.AnimationTime;
            Play("", 1);
            Assert.True(raised > 0.1f && game.AnimationTime < raised);
            // Eighteen more taps fill the gauge and log 'gauge full' once; a tap after that leaves
            // AnimationTime unchanged.
            for (int i = 0; i < 18; i++) Tap(512, 284, 0.25f);
            Assert.Equal(1, Logged("'gauge full'"));
            raised = game.AnimationTime;
            Tap(512, 284, 0.5f);
            Assert.Equal(raised, game.AnimationTime);
        }

        // The progress disc's triangles show the progress (30 segments).
        static int Triangles(GameObject indicator) { return indicator.GetComponentsInChildren<MeshFilter>()[1].mesh.triangles.Length / 3; }

        [Fact]
        public void ComplexIndicatorFillsInTheZoneAndDrainsOutOfIt()
        {
            // The loaded objects are indexed from 0, so [1] is Gauge, which takes its look from
            // Look; TargetTime is 1 and ResetTargetTime 0.5.
            var gauge = EngineCoreTests.Load(@"{ 'objects': [ { 'name': 'Look', 'components': [ { 'type': 'ComplexIndicatorLook',
                'RadialIndicatorLook': { 'ElementsMaterial': { '$material': 'disc' } }, 'ZoneIndicatorLook': { 'ElementsMaterial': { '$material': 'bar' } } } ] },
                { 'name': 'Gauge', 'components': [ { 'type': 'ComplexIndicator', 'IndicatorLook': 'Look', 'TargetTime': 1, 'ResetTargetTime': 0.5 } ] } ] }")[1];
            var indicator = gauge.GetComponent<ComplexIndicator>();
            int done = 0;
            indicator.OnProgressDone += () => done++;
            EngineHost.Step(0.02f);
            indicator.TargetPosition = 0.5f;
            // About 0.5 s toward 0.5 gives 15 of 30 segments; after 0.1 s toward 0.1 the disc
            // drops to 9, so it drains faster than it fills.
            EngineHost.Run(24, 0.02f);
            Assert.Equal(15, Triangles(gauge));
            indicator.TargetPosition = 0.1f;
            EngineHost.Run(5, 0.02f);
            Assert.Equal(9, Triangles(gauge));
            indicator.TargetPosition = 0.7f;
            // After 0.8 s toward 0.7 the test expects exactly one done event and a full disc of 30
            // triangles.
            EngineHost.Run(40, 0.02f);
            Assert.True(done == 1 && Triangles(gauge) == 30);
        }

        [Fact]
        public void MultiZoneIndicatorTellsTheZoneUnderThePosition()
        {
            var bar = EngineCoreTests.Load(@"{ 'objects': [ { 'name': 'Bar', 'components': [ { 'type': 'MultiZoneIndicator', 'LookSettings': { 'IndicatorMaterial': { '$material': 'zones' } },
                'Settings': { 'Zones': [ { 'Index': 1, 'Offset': 0.3 }, { 'Index': 2, 'Offset': 0.7 }, { 'Index': 3, 'Offset': 1 } ] } } ] } ] }")[0];
            var controller = bar.GetComponent<MultiZoneIndicator>().Controller;
            var seen = new System.Collections.Generic.List<string>();
            controller.EnterZone += i => seen.Add("enter " + i);
            controller.LeaveZone += i => seen.Add("leave " + i);
            controller.Position = 0.2f;
            controller.Position = 0.25f;
            controller.Position = 0.8f;
            Assert.Equal(new[] { "enter 1", "leave 1", "enter 3" }, seen);
            Assert.Equal(2, controller.GetZone(0.5f).Index);
        }

        [Fact]
        public void RadialProgressFillsOverItsTimeThenRaisesDone()
        {
            var ring = EngineCoreTests.Load(@"{ 'objects': [ { 'name': 'Ring', 'components': [ { 'type': 'RadialProgressIndicatorLook', 'Settings': { 'ElementsMaterial': { '$material': 'disc' } } },
                { 'type': 'RadialProgressIndicator', 'LookSettings': 'Ring' }, { 'type': 'ActionProbe' }, { 'type': 'ActionToLog', 'Text': 'ring full' },
                { 'type': 'RadialProgressIndicatorHelper', 'ProgressTime': 1, 'NotificationMessage': 'Done', 'NotificationObject': 'Ring', 'OnDone': { 'AttachedActions': [ 'Ring:ActionToLog' ] } } ] } ] }")[0];
            ring.GetComponent<RadialProgressIndicatorHelper>().StartProgress();
            // With a ProgressTime of 1 s, 0.48 s shows half the disc and no notification; 0.6 s
            // more finishes it, and the probe sees exactly one "done" while OnDone logs once.
            EngineHost.Run(24, 0.02f);
            Assert.True(Triangles(ring) == 15 && ring.GetComponent<ActionProbe>().Seen.Count == 0);
            EngineHost.Run(30, 0.02f);
            Assert.Equal(new[] { "done" }, ring.GetComponent<ActionProbe>().Seen);
            Assert.Equal(1, Logged("'ring full'"));
        }

        // A texture sequence of a fixed size shows its first texture and fills over its time; two discs of 64-pixel
        // textures sized by them are 64 across (unit-radius discs scaled by 32).
        [Fact]
        public void RadialIndicatorsTakeTheirLookFromTheTextures()
        {
            var ring = EngineCoreTests.Load(@"{ 'objects': [ { 'name': 'Ring', 'components': [ { 'type': 'RadialProgressIndicatorLook', 'Settings': { 'LookStyle': 'TexturesSequence', 'AutoSize': false,
                'ElementsMaterial': { '$material': 'seq' }, 'Textures': [ { '$texture': 'empty', 'width': 8, 'height': 8 }, { '$texture': 'full', 'width': 8, 'height': 8 } ] } },
                { 'type': 'RadialProgressIndicator', 'LookSettings': 'Ring' }, { 'type': 'ActionProbe' },
                { 'type': 'RadialProgressIndicatorHelper', 'ProgressTime': 1, 'NotificationMessage': 'Done', 'NotificationObject': 'Ring' } ] } ] }")[0];
            Assert.Equal("empty", ring.GetComponentInChildren<MeshRenderer>().material.mainTexture.name);
            ring.GetComponent<RadialProgressIndicatorHelper>().StartProgress();
            // Half the time has passed, so the probe must not have seen the notification yet.
            EngineHost.Run(24, 0.02f);
            Assert.Empty(ring.GetComponent<ActionProbe>().Seen);
            var discs = EngineCoreTests.Load(@"{ 'objects': [ { 'name': 'Discs', 'components': [ { 'type': 'RadialProgressIndicatorLook', 'Settings': { 'AutoTextures': false, 'AutoSize': true,
                'ElementsMaterial': { '$material': 'disc' }, 'Textures': [ { '$texture': 'back', 'width': 64, 'height': 64 }, { '$texture': 'front', 'width': 64, 'height': 64 } ] } },
                { 'type': 'RadialProgressIndicator', 'LookSettings': 'Discs' } ] } ] }")[0];
            Assert.Equal(32f, discs.transform.Find("Progress Indicator").localScale.x);
        }
    }
}

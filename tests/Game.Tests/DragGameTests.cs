/*
 * Plays the drag-and-drop mini-games from scene files, doing each drop by hand through the source
 * and destination interfaces and then running the engine for a given number of seconds. Open
 * resets the engine, sets the random seed, loads the level and lets it run. Drop then goes through
 * the controller's call order and returns whether the destination took the item. Each test checks
 * its results in the engine log (quoted action texts and "game over" lines) and in the progress
 * text on the page rig.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Player;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The drag games of scenes/draggames, played through their own classes: each drop goes as
    // DragAndDropController makes it (StartDrag, AcceptDrag, PerformDrag, then DragPerformed or DragRejected/DragStopped).
    [Collection("Engine")]
    public class DragGameTests
    {
        static void Open(string scene, float seconds)
        {
            // Every scene starts from a reset engine, because the later Logged checks expect no
            // lines left over from an earlier test.
            EngineHost.Reset();
            // With the seed at 0, anything the scene draws from UnityEngine.Random comes out the
            // same on every run.
            UnityEngine.Random.seed = 0;
            Program.OpenLevels(EngineCoreTests.RepoPath("scenes", "draggames", scene + ".json"));
            Play(seconds);
        }

        /// <summary>
        /// Seconds become whole frames of 1/30 s: 0.2 s gives Math.Round(6) = 6 frames, 0.1 s gives
        /// 3 frames and 3.5 s gives 105 frames.
        /// </summary>
        static void Play(float seconds) { EngineHost.Run((int)Math.Round(seconds * 30), 1f / 30f); }

        /// <summary>
        /// This is a substring match over every log line, so "game over" matches a game-over line
        /// whatever reason follows it.
        /// </summary>
        static bool Logged(string text) { return EngineHost.Log.Any(l => l.Contains(text)); }

        /// <summary>
        /// The counter text reads like "1 / 2" in these scenes: items counted, then items needed.
        /// </summary>
        static string Progress() { return GameObject.Find("Page Rig/Service/Progress").GetComponent<TextArea>().GetText(); }

        // The first right drop is counted, the game goes on.
        static void OneCounted() { Assert.True(Progress() == "1 / 2" && !Logged("game over")); }

        static T Get<T>(string name) where T : Component { return GameObject.Find(name).GetComponent<T>(); }

        /// <summary>
        /// After the drop, the given seconds are played so that the game's reactions (log lines,
        /// counters, pieces moving) are in place before the caller checks them.
        /// </summary>
        static bool Drop(Component source, Component destination, float seconds = 1)
        {
            // Whatever StartDrag returns, not the component passed in, is the source that gets the
            // end-of-drag calls below.
            IDragSource src = ((IDragSource)source).StartDrag();
            var dst = (IDragDestination)destination;
            // PerformDrag is only tried when AcceptDrag says yes, because && stops at the first
            // false.
            bool performed = dst.AcceptDrag(src) && dst.PerformDrag(src);
            if (performed)
                src.DragPerformed(dst);
            else
            {
                // Only sources that also implement IDragSource2 hear DragRejected, but every
                // failed drop still ends with DragStopped.
                if (src is IDragSource2)
                    ((IDragSource2)src).DragRejected();
                src.DragStopped();
            }
            Play(seconds);
            return performed;
        }

        [Fact]
        public void ChainTakesWagonsInOrderUntilTheTrainIsComplete()
        {
            Open("chain", 0.2f);
            // Cart on Engine is not performed, so a wrong car is refused before any wagon is
            // linked.
            Assert.False(Drop(Get<CChainItem>("Cart"), Get<CChainItem>("Engine")));
            Assert.True(Drop(Get<CChainItem>("Wagon1"), Get<CChainItem>("Engine")));
            Assert.True(Logged("'good link'") && !Logged("game over"));
            // Wagon2 goes onto Wagon1, the end of the chain so far, and this second link ends the
            // game.
            Assert.True(Drop(Get<CChainItem>("Wagon2"), Get<CChainItem>("Wagon1")));
            Assert.True(Logged("game over: the train is complete") && Get<CChainItem>("Engine").ChainIsComplete);
        }

        [Fact]
        public void CollectorTakesItsItemsByDropAndByActionCollectItem()
        {
            Open("collect", 0.2f);
            var basket = Get<CItemsCollector>("Basket");
            Assert.False(Drop(Get<CCollectedItem>("Stone"), basket));
            // A refused item stays uncollected and logs 'wrong item'.
            Assert.True(Logged("'wrong item'") && !Get<CCollectedItem>("Stone").IsCollected);
            Assert.True(Drop(Get<CCollectedItem>("Apple1"), basket));
            // ActionCollectItem collects Pear with no drop at all, and Pear counts toward the same
            // total as the dropped apples.
            Get<ActionCollectItem>("Log").DoAction(GameObject.Find("Pear"));
            Assert.True(Get<CCollectedItem>("Pear").IsCollected && Logged("'the pear collected'") && !Logged("game over"));
            // The game is not over after Apple1 and Pear, so Apple2 is the last item this basket
            // needs.
            Assert.True(Drop(Get<CCollectedItem>("Apple2"), basket));
            Assert.True(Logged("game over: all collected"));
        }

        [Fact]
        public void PegsRefuseStrangeItemsAndEndWhenAllHoldGoodOnes()
        {
            Open("pegs", 3.5f);
            var peg1 = Get<CItemsPeg>("Peg1");
            Assert.False(Drop(Get<CPinnedItem>("Ball"), peg1));
            // Peg1 accepts Sock, but the peg's state becomes UsedBad rather than a good one.
            Assert.True(Drop(Get<CPinnedItem>("Sock"), peg1));
            Assert.Equal(CPegCollector.SinglePegState.UsedBad, peg1.GetState());
            Assert.True(Drop(Get<CPinnedItem>("Shirt1"), peg1));
            // Dropping Shirt1 onto the occupied peg moves Sock off it, to (100, -200, 0).
            Assert.Equal(new Vector3(100, -200, 0), GameObject.Find("Sock").transform.position);
            // Only Shirt1 counts: Sock hung on the peg earlier never raised the progress.
            OneCounted();
            Assert.True(Drop(Get<CPinnedItem>("Shirt2"), Get<CItemsPeg>("Peg2")));
            Assert.True(Logged("game over: all shirts hang"));
        }

        [Fact]
        public void PaintTakesOnlyTheRightColourAndEndsWhenAllIsPainted()
        {
            Open("paint", 4.5f);
            Assert.Equal(Color.white, GameObject.Find("Roof").GetColor());
            // Red dropped on Sea is refused and logged as 'wrong colour'.
            Assert.False(Drop(Get<PaintColorSource>("Red"), Get<PaintDestinationHideOnCorrect>("Sea")));
            Assert.True(Logged("'wrong colour'"));
            Assert.True(Drop(Get<PaintColorSource>("Red"), Get<PaintColorDestination>("Roof")));
            Assert.Equal(Color.red, GameObject.Find("Roof").GetColor());
            OneCounted();
            Assert.True(Drop(Get<PaintColorSource>("Blue"), Get<PaintDestinationHideOnCorrect>("Sea")));
            Assert.True(Logged("game over: all painted"));
        }

        [Fact]
        public void SwapPuzzleEndsWhenEveryCellIsInPlace()
        {
            Open("swap", 0.2f);
            var cells = UnityEngine.Object.FindObjectsOfType(typeof(PuzzleCell)).Cast<PuzzleCell>().ToArray();
            // The home index is built from two digits of the cell's name: the digit at position 7
            // times 2, plus the digit at position 5. For example, '1' at 7 and '0' at 5 give 1 × 2
            // + 0 = 2.
            Func<PuzzleCell, int> home = c => (c.name[7] - '0') * 2 + (c.name[5] - '0');
            var cell = cells.First(c => c.CellIndex != home(c));
            Vector3 place = cell.transform.position;
            // The cell is moved away and only DragStopped is called, with no destination, so it
            // must glide back to within 1 unit of where it was after 1 s.
            cell.transform.position = new Vector3(400, 300, 0);
            ((IDragSource)cell).DragStopped();
            Play(1);
            Assert.True((cell.transform.position - place).magnitude < 1);
            // Each pass takes a cell whose CellIndex differs from its home. The loop ends once
            // every cell's CellIndex equals its home.
            while ((cell = cells.FirstOrDefault(c => c.CellIndex != home(c))) != null)
            {
                Assert.False(Logged("game over"));
                // The destination is the cell whose CellIndex is the dropped cell's home index.
                Assert.True(Drop(cell, cells.First(c => c.CellIndex == home(cell))));
                Assert.True(Logged("'cells swapped'"));
            }
            Play(1);
            Assert.True(Logged("game over: the picture is whole"));
        }

        [Fact]
        public void JigsawCountsRightPiecesOnlyAndEndsWhenAllAreIn()
        {
            Open("jigsaw", 2);
            var sun = Get<PuzzlePiece>("Piece (Sun)");
            var house = Get<PuzzlePiece>("Piece (House)");
            // The house piece dropped into the sun's hole is performed, yet the progress stays at
            // 0 / 2: a wrong piece is taken but not counted.
            Assert.True(Drop(house, Get<PuzzleHole>("Hole (Sun)"), 3));
            Assert.Equal("0 / 2", Progress());
            // the sun piece grabbed by the mouse while it glides into its hole, held, and dropped into it again
            Assert.True(Drop(sun, Get<PuzzleHole>("Hole (Sun)"), 0.1f));
            // Screen coordinates are world plus (512, 384), so the mouse is pressed over the sun
            // piece where it is 0.1 s into its glide.
            EngineHost.SetMousePosition(sun.transform.position.x + 512, sun.transform.position.y + 384);
            EngineHost.SetMouseButton(0, true);
            Play(0.1f);
            // The held piece is dragged to screen (412, 534), which is world (-100, 150) by the
            // same offset.
            EngineHost.SetMousePosition(412, 534);
            Play(3);
            EngineHost.SetMouseButton(0, false);
            Play(3);
            OneCounted();
            // After being grabbed and dropped again, the sun piece is still the hole's installed
            // piece and is counted only once.
            Assert.Equal(sun, Get<PuzzleHole>("Hole (Sun)").InstalledPiece);
            Assert.True(Drop(house, Get<PuzzleHole>("Hole (House)"), 4));
            Assert.True(Progress() == "2 / 2" && Logged("game over: the jigsaw is done"));
        }

        // With one allowed angle, a piece taken out of its hole keeps that angle (no other to turn to).
        [Fact]
        public async Task JigsawPieceTakenOutWithOneAllowedAngleKeepsIt()
        {
            Open("jigsaw", 2);
            var sun = Get<PuzzlePiece>("Piece (Sun)");
            var hole = Get<PuzzleHole>("Hole (Sun)");
            // The only allowed angle is the hole's own z angle.
            Get<PuzzlePiecesGame>("Jigsaw").AllowAngles = new List<float> { hole.transform.eulerAngles.z };
            Assert.True(Drop(sun, hole, 2));
            // StartDrag on the installed piece runs on a worker task. WaitAsync throws a
            // TimeoutException after 10 s, so a StartDrag that never returns fails the test
            // instead of hanging it. The source it returns must be the piece itself.
            Assert.Same(sun, await Task.Run(() => ((IDragSource)sun).StartDrag()).WaitAsync(TimeSpan.FromSeconds(10)));
            // The angles are compared to one decimal place.
            Assert.Equal(hole.transform.eulerAngles.z, sun.transform.eulerAngles.z, 1);
        }
    }
}

/*
 * Each test loads a small scene from text through EngineCoreTests.Load, sets screen size or mouse
 * position, advances the engine with EngineHost.Run or Step, and then checks transforms, colors,
 * alpha, activity or log lines. Screen size and mouse position are shared engine state, so every
 * test sets the values it depends on before advancing frames. The xUnit "Engine" collection keeps
 * these tests from running in parallel with the other tests in that collection.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // Layout, motion and looks helpers.
    [Collection("Engine")]
    public class VisualHelperTests
    {
        /// <summary>
        /// 1024x768 gives a ratio of about 1.333 and picks the first entry (x -100, scale 1).
        /// 1366x768 gives about 1.779 and picks the second entry (x 100, scale 1.5). The square
        /// 1000x1000 screen expects the board to stay at its loaded origin with scale 1.
        /// </summary>
        [Theory]
        [InlineData(1024, 768, -100f, 1f)]
        [InlineData(1366, 768, 100f, 1.5f)]
        [InlineData(1000, 1000, 0f, 1f)]
        public void PlacementFollowsTheAspectRatio(int width, int height, float x, float scale)
        {
            var board = EngineCoreTests.Load(@"{ 'objects': [ { 'name': 'Board', 'components': [ { 'type': 'CustomScreenPlacement', 'Entries': [
                { 'ScreenAspectRatio': 1.333, 'Position': [-100, 0, 0] }, { 'ScreenAspectRatio': 1.778, 'Position': [100, 0, 0], 'Scaling': [1.5, 1.5] } ] } ] } ] }")[0];
            // The size is set after loading but before any frame runs, so the placement reads the
            // size chosen for this case.
            Screen.width = width;
            Screen.height = height;
            EngineHost.Run(2, 0.1f);
            Assert.Equal(new Vector3(x, 0, 0), board.transform.position);
            Assert.Equal(scale, board.transform.localScale.x);
        }

        [Fact]
        public void WideScreenKeepsTheButtonAtItsDesignOffsetFromTheTop()
        {
            var objects = EngineCoreTests.Load(@"{ 'objects': [
                { 'name': 'Camera', 'tag': 'MainCamera', 'position': [0, 0, -100], 'components': [ { 'type': 'Camera' }, { 'type': 'CameraAutoSize' } ] },
                { 'name': 'Pause', 'position': [450, 330, 0], 'components': [ { 'type': 'BindToScreenSide' } ] } ] }");
            Screen.width = 1366;
            Screen.height = 768;
            EngineHost.Run(2, 0.1f);
            float top = objects[0].camera.orthographicSize;
            // The view keeps its 1024 design width, so a wider screen lowers the top edge. 384 *
            // 1.3333 / 1.7786 is about 287.87, well below the 384 that a 1024x768 screen would
            // give.
            Assert.Equal(384f * (1024f / 768f) / (1366f / 768f), top, 3);
            // At y 330 the button sits 54 below the 384 design top. The test expects that gap to
            // be kept from the narrower top, which gives about 233.87.
            Assert.Equal(new Vector3(450, top - 54, 0), objects[1].transform.position);
        }

        [Fact]
        public void WalkerReachesItsLastMarkerAndCallsBack()
        {
            // A to B is 5 units and B to C is 5 units, so at Speed 10 the walk takes about one
            // second. Twenty steps of 0.1 leave slack. WalkOnStart is false, so only the StartWalk
            // call below starts the walk.
            var objects = EngineCoreTests.Load(@"{ 'objects': [
                { 'name': 'Path', 'components': [ { 'type': 'PathMarkers', 'WayPoints': [ 'Path/A', 'Path/B', 'Path/C' ] } ],
                  'children': [ { 'name': 'A' }, { 'name': 'B', 'position': [3, 4, 0] }, { 'name': 'C', 'position': [6, 0, 0] } ] },
                { 'name': 'Bee', 'components': [ { 'type': 'PathWalker', 'Path': 'Path', 'Speed': 10, 'LoopType': 'none', 'WalkOnStart': false } ] } ] }");
            bool done = false;
            objects[1].GetComponent<PathWalker>().StartWalk(() => done = true);
            EngineHost.Run(20, 0.1f);
            Assert.True(done);
            Assert.Equal(new Vector3(6, 0, 0), objects[1].transform.position);
        }

        [Fact]
        public void CactusTakesTheTargetsPoseWhenItArrives()
        {
            // Near is 10 away and Far is 50 away. The test expects the pose to follow Near, scaled
            // by how close the cactus has come to it.
            var cactus = EngineCoreTests.Load(@"{ 'objects': [
                { 'name': 'Cactus', 'components': [ { 'type': 'TransformByPosition', 'TargetsRoot': 'Pots' } ] },
                { 'name': 'Pots', 'children': [ { 'name': 'Near', 'position': [10, 0, 0], 'rotation': [0, 0, 90], 'scale': [2, 2, 1] },
                                                { 'name': 'Far', 'position': [-50, 0, 0] } ] } ] }")[0];
            // This first step runs while the cactus is still at the origin, before it is moved.
            EngineHost.Step(0.1f);
            cactus.transform.position = new Vector3(5, 0, 0);
            EngineHost.Step(0.1f);
            // Halfway to Near, the scale is expected halfway between 1 and 2.
            Assert.Equal(1.5f, cactus.transform.localScale.x, 3);
            cactus.transform.position = new Vector3(10, 0, 0);
            EngineHost.Step(0.1f);
            Assert.Equal(new Vector3(2, 2, 1), cactus.transform.localScale);
            Assert.Equal(90f, cactus.transform.eulerAngles.z, 3);
        }

        [Fact]
        public void PulsationReturnsToItsScale()
        {
            // ScaleUp and ScaleDown act on the loaded scale of 2. Up 1.5 gives 3, and down 1 gives
            // back 2.
            var star = EngineCoreTests.Load(@"{ 'objects': [ { 'name': 'Star', 'scale': [2, 2, 1], 'components': [
                { 'type': 'Pulsation', 'AutoStart': true, 'ScaleUp': [1.5, 1.5, 1], 'ScaleDown': [1, 1, 1] } ] } ] }")[0];
            EngineHost.Run(6, 0.05f);
            Assert.Equal(3f, star.transform.localScale.x, 3);
            EngineHost.Run(6, 0.05f);
            Assert.Equal(new Vector3(2, 2, 1), star.transform.localScale);
            // After stopping, further frames must leave the scale at its loaded value.
            star.GetComponent<Pulsation>().StopPulsation();
            EngineHost.Run(10, 0.05f);
            Assert.Equal(new Vector3(2, 2, 1), star.transform.localScale);
        }

        [Fact]
        public void FadeReachesItsAlphaAndHidingReachesZero()
        {
            var objects = EngineCoreTests.Load(@"{ 'objects': [
                { 'name': 'Camera', 'tag': 'MainCamera', 'components': [ { 'type': 'Camera' } ] },
                { 'name': 'Shade', 'components': [ { 'type': 'UISprite' }, { 'type': 'FadeUiHelper' } ] },
                { 'name': 'Leaves', 'components': [ { 'type': 'exSprite', 'color': [0, 1, 0, 1] } ] },
                { 'name': 'Hider', 'components': [ { 'type': 'HideObjectHelper', 'TimeToHide': 1, 'ObjectsToHide': [ 'Leaves' ] } ] } ] }");
            // FadeIn(1f) is expected to end at alpha 0.75 after 1.2 seconds, not at 1.
            objects[1].GetComponent<FadeUiHelper>().FadeIn(1f);
            objects[3].GetComponent<HideObjectHelper>().HideObjects();
            EngineHost.Run(12, 0.1f);
            Assert.Equal(0.75f, objects[1].GetComponent<UISprite>().alpha);
            // The hider only drives the sprite's alpha to 0 over TimeToHide. The green channel is
            // expected to stay as loaded.
            Assert.Equal(new Color(0, 1, 0, 0), objects[2].GetComponent<exSprite>().color);
            objects[1].GetComponent<FadeUiHelper>().FadeOut(0.5f);
            // 0.7 seconds covers the 0.5 second fade out, after which the object is expected to be
            // inactive.
            EngineHost.Run(7, 0.1f);
            Assert.False(objects[1].activeSelf);
        }

        [Fact]
        public void TransformIsConnectedUnderItsNamedChild()
        {
            // The glove is found a parent by its ChildName two levels down under Root, not only
            // among direct children.
            var objects = EngineCoreTests.Load(@"{ 'objects': [
                { 'name': 'Skeleton', 'children': [ { 'name': 'Arm', 'children': [ { 'name': 'Hand', 'position': [80, 0, 0] } ] } ] },
                { 'name': 'Glove', 'position': [80, 0, 0], 'components': [ { 'type': 'TransformAutoConnector', 'Root': 'Skeleton', 'ChildName': 'Hand' } ] } ] }");
            EngineHost.Step(0.1f);
            var glove = objects[1].transform;
            Assert.Equal("Skeleton/Arm/Hand", glove.parent.parent.parent.name + "/" + glove.parent.parent.name + "/" + glove.parent.name);
            // No step runs after this move, so the glove's position is expected to follow its new
            // parents at once, keeping its x of 80.
            objects[0].transform.position = new Vector3(0, 10, 0);
            Assert.Equal(new Vector3(80, 10, 0), glove.position);
        }

        [Fact]
        public void CompactZLeavesChildrenThatShareOneZWhereTheyAre()
        {
            // Both children share z 5. CompactZ must move neither of them and must not log "not
            // valid".
            var row = EngineCoreTests.Load(@"{ 'objects': [ { 'name': 'Row', 'components': [ { 'type': 'CompactZ' } ],
                'children': [ { 'name': 'A', 'position': [0, 0, 5] }, { 'name': 'B', 'position': [10, 0, 5] } ] } ] }")[0];
            EngineHost.Step(0.1f);
            Assert.Equal(new Vector3(10, 0, 5), row.transform.Find("B").localPosition);
            Assert.DoesNotContain(EngineHost.Log, l => l.Contains("not valid"));
        }

        // The cells cover the whole view: with the lower row closed the fly goes to the upper one.
        [Fact]
        public void FlyWandersOverTheTopRowOfCellsToo()
        {
            // An orthographic size of 384 makes the view 768 tall. 384-high cells therefore split
            // it into a lower row and an upper row. The region spans y -384 to 0, which is the
            // lower row.
            var fly = EngineCoreTests.Load(@"{ 'objects': [
                { 'name': 'Camera', 'tag': 'MainCamera', 'position': [0, 0, -100], 'components': [ { 'type': 'Camera', 'orthographic': true, 'orthographicSize': 384 } ] },
                { 'name': 'Fly', 'components': [ { 'type': 'UniformSpaceProvider', 'CellWidth': 1024, 'CellHeight': 384 },
                    { 'type': 'RegionsProvider', 'Regions': [ [-512, -384, 1024, 384] ] }, { 'type': 'RandomizedMotion' } ] } ] }")[1];
            EngineHost.Run(10, 0.1f);
            // After one second the fly must be above y 0, inside the upper row.
            Assert.True(fly.transform.position.y > 0);
        }

        [Fact]
        public void HoverAgainDuringTheShrinkGrowsToTheSameSize()
        {
            // The mouse at 512,384 is expected to land on the 64-unit collider at the origin, so
            // the button counts as hovered.
            var button = EngineCoreTests.Load(@"{ 'objects': [
                { 'name': 'Camera', 'tag': 'MainCamera', 'position': [0, 0, -100], 'components': [ { 'type': 'Camera', 'orthographic': true, 'orthographicSize': 384 } ] },
                { 'name': 'Input', 'components': [ { 'type': 'PickingHelper' }, { 'type': 'ScreenMouseInteractionHelper' } ] },
                { 'name': 'Button', 'components': [ { 'type': 'BoxCollider', 'size': [64, 64, 1] }, { 'type': 'DefaultMouseInteraction' } ] } ] }")[2];
            EngineHost.SetMousePosition(512, 384);
            EngineHost.Run(10, 0.05f);
            // The mouse leaves for only 0.1 seconds, part way through the shrink, before it hovers
            // again.
            EngineHost.SetMousePosition(0, 0);
            EngineHost.Run(2, 0.05f);
            EngineHost.SetMousePosition(512, 384);
            EngineHost.Run(10, 0.05f);
            // The second hover must grow the button to the same 1.2, not to a size built on the
            // partly shrunk scale.
            Assert.Equal(1.2f, button.transform.localScale.x, 3);
            EngineHost.SetMousePosition(0, 0);
            EngineHost.Run(10, 0.05f);
            Assert.Equal(1f, button.transform.localScale.x, 3);
        }
    }
}

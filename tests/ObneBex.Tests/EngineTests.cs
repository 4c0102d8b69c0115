/*
 * Unit tests for the Burst engine's parts: input edge detection, the storage device prompt, reuse
 * of 3D audio cue entries, GUI focus and pending actions, camera frustum and chase settings,
 * scene-node transform propagation and physics bodies. Most tests build the objects directly.
 * Those that need a graphics device or content first start the game through GameDriver and run one
 * frame. Static state that a test changes (InputState and TPhysicsWorld.sGravity) is put back at
 * the end of that test.
 */
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Xunit;
using Burst.Audio;
using Burst.Game;
using Burst.GUI;
using Burst.Physics;
using Burst.Scene;

namespace ObneBex.Tests
{
    public class EngineTests
    {
        [Fact]
        public void InputManagerReportsAPressForOneFrameOnly()
        {
            // InputState is static, so it is cleared before and after the test so that no held key
            // leaks between tests.
            InputState.Reset();
            TInputManager input = new TInputManager();
            InputState.Hold("Z", "Pad2.A");
            input.Update(1 / 60f);
            Assert.True(input.HasKeyPressed(Keys.Z));
            Assert.True(input.HasButtonPressed(PlayerIndex.Two, Buttons.A));
            Assert.False(input.HasButtonPressed(PlayerIndex.One, Buttons.A));
            // Only Pad2 was held, so exactly one pad counts as connected.
            Assert.Equal(1, input.GetConnectedGamePadCount());

            // The same keys are still held, so this second update reports no new press.
            input.Update(1 / 60f);
            Assert.False(input.HasKeyPressed(Keys.Z));
            Assert.False(input.HasButtonPressed(PlayerIndex.Two, Buttons.A));

            InputState.Hold();
            // Letting go after holding reports a release on this update.
            input.Update(1 / 60f);
            Assert.True(input.HasKeyRelease(Keys.Z));
            Assert.True(input.HasButtonReleased(PlayerIndex.Two, Buttons.A));
            InputState.Reset();
        }

        [Fact]
        public void StorageDeviceManagerGivesADeviceSoonAfterThePrompt()
        {
            using (Microsoft.Xna.Framework.Game game = new Microsoft.Xna.Framework.Game())
            {
                StorageDeviceManager manager = new StorageDeviceManager(game);
                game.Components.Add(manager);
                Assert.Null(manager.Device);
                // The device is still null right after the prompt and is expected to be set within
                // two ticks of the game.
                manager.PromptForDevice();
                game.Tick();
                game.Tick();
                Assert.NotNull(manager.Device);
                Assert.True(manager.Device.IsConnected);
            }
        }

        [Fact]
        public void AudioManagerLeavesACallersEmitterAloneWhenItsEntryIsReused()
        {
            // Empty root path and placeholder names for the engine, bank and sound files.
            TAudioManager.Init("", "a.xgs", "a.xwb", "a.xsb");
            AudioEmitter emitter = new AudioEmitter { Position = new Vector3(1, 2, 3) };
            TAudioManager.PlayCue3D(Sounds.Bomb, emitter);
            // mActive3DCues is a private static list of cue entries, read by reflection.
            IList active = (IList)typeof(TAudioManager).GetField("mActive3DCues", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            // Stops every active cue at once, so the next Update can free their entries and
            // PlayCue3D can reuse one.
            foreach (object entry in active)
                ((Cue)entry.GetType().GetField("mCue").GetValue(entry)).Stop(AudioStopOptions.Immediate);
            TAudioManager.Update();
            // The overload taking only a position reuses the freed entry. The caller's emitter
            // from the first call must keep its (1, 2, 3) position rather than be moved to (9, 9,
            // 9).
            TAudioManager.PlayCue3D(Sounds.Bomb, new Vector3(9, 9, 9));
            Assert.Equal(new Vector3(1, 2, 3), emitter.Position);
        }

        [Fact]
        public void GuiDropsStaleFocusIndexAndActions()
        {
            using (GameDriver driver = new GameDriver())
            {
                // Runs one frame so that the game's device and content exist before the GUI loads
                // its skin.
                driver.Frames(1);
                TGUIManager gui = new TGUIManager(driver.Game);
                gui.LoadDefaultSkin();
                TButtonGroup group = new TButtonGroup();
                for (int i = 0; i < 3; i++)
                    group.AddButton(new TButton(gui, "NetButton", new Rectangle(0, 0, 10, 10)));
                // The focus index is left at 2 when all buttons are removed. With only one button
                // added afterwards, FocusPrevious must end on that button and not use the stale
                // index.
                group.Focus(2);
                group.RemoveAllButtons();
                TButton only = new TButton(gui, "NetButton", new Rectangle(0, 0, 10, 10));
                group.AddButton(only);
                group.FocusPrevious();
                Assert.Same(only, group.FocusButton);

                // A confirm action is left pending while input is disabled; Update must clear it
                // rather than keep it for later.
                gui.mHasConfirmAction = true;
                gui.IsInputEnabled = false;
                gui.Update(1 / 60f);
                Assert.False(gui.mHasConfirmAction);
            }
        }

        [Fact]
        public void CamerasKeepNearFarRebuildTheFrustumAndStopChasingOnRequest()
        {
            TCamera camera = new TCamera();
            Assert.Equal(0.5f, camera.NearPlaneDist);
            Assert.Equal(5000f, camera.FarPlaneDist);
            camera.Update(1 / 60f);
            camera.SetFOV(MathHelper.ToRadians(60f), 2f, 1f, 100f);
            camera.Update(1 / 60f);
            // After SetFOV and an Update, the frustum must be rebuilt from View times Projection;
            // the same holds after SetFOVOffCenter.
            Assert.Equal(camera.View * camera.Projection, camera.ViewFrustum.Matrix);
            camera.SetFOVOffCenter(-1f, 1f, -1f, 1f, 1f, 100f);
            camera.Update(1 / 60f);
            Assert.Equal(camera.View * camera.Projection, camera.ViewFrustum.Matrix);

            TSceneNode node = new TSceneNode("ship");
            TChaseCamera chase = new TChaseCamera(node);
            // With chasing off, moving the node to x 100 must leave the look-at point at (0, 3,
            // 0).
            chase.IsChaseNode = false;
            node.Position = new Vector3(100, 0, 0);
            chase.Update(1 / 60f);
            Assert.Equal(new Vector3(0, 3, 0), chase.LookAtPosition);
        }

        [Fact]
        public void GameCamerasGetDepthZeroToOneAndTheSplitAspect()
        {
            using (GameDriver driver = new GameDriver())
            {
                driver.Frames(1);
                TCamera first = new TCamera(), second = new TCamera();
                first.SetFOV(MathHelper.ToRadians(45f), 16f / 9f, 0.5f, 5000f);
                driver.Game.SetCamera1(first);
                // SetCamera1 and SetCamera2 give the viewports a depth range of 0 to 1.
                Assert.Equal(1f, first.Viewport.MaxDepth);
                driver.Game.SetCamera2(second);
                Assert.Equal(0f, second.Viewport.MinDepth);
                Assert.Equal(1f, second.Viewport.MaxDepth);
                // For a perspective matrix, M11 is M22 divided by the aspect ratio, so M22 / M11
                // is the aspect. 1280 / 360 ≈ 3.556 is a viewport 1280 wide and 360 tall; it is
                // checked to 3 decimal places on a camera whose FOV was never set by the test.
                Assert.Equal(1280f / 360f, second.Projection.M22 / second.Projection.M11, 3);
            }
        }

        [Fact]
        public void SceneNodesCarryRotationScaleAndQueuedUpdatesDown()
        {
            // A quarter turn about Z with row vectors: row 1 is (0, 1, 0), so Right (1, 0, 0) maps
            // to Up (0, 1, 0). Row 2 is (-1, 0, 0), and Z is unchanged.
            Matrix quarterTurnZ = new Matrix { M12 = 1, M21 = -1, M33 = 1, M44 = 1 };
            TNode root = new TNode("root");
            TSceneNode middle = new TSceneNode("middle");
            TNode leaf = new TNode("leaf");
            root.AddChild(middle);
            middle.AddChild(leaf);
            root.Rotation = quarterTurnZ;
            root.Update(false, true);
            // The root's rotation must reach the grandchild through the middle TSceneNode: the
            // leaf turns Right into Up, to 4 decimal places.
            Assert.Equal(0f, (Vector3.Up - Vector3.TransformNormal(Vector3.Right, leaf.WorldTransform)).LengthSquared(), 4);

            leaf.Position = Vector3.Backward;
            root.Update(false, true);
            // Backward is (0, 0, 1), which lies on the turn's axis, so under the root's rotation
            // it stays (0, 0, 1).
            Assert.Equal(Vector3.Backward, leaf.WorldTransform.Translation);
            middle.Position = Vector3.Up;
            root.Update(false, true);
            // The leaf's world translation is expected to be the middle's Up plus its own
            // Backward, (0, 1, 1).
            Assert.Equal(Vector3.Up + Vector3.Backward, leaf.WorldTransform.Translation);

            middle.SetScale(new Vector3(2, 1, 1));
            // Right is first scaled to (2, 0, 0) by the middle node and then turned by the root,
            // giving 2 * Up.
            Assert.Equal(0f, (2 * Vector3.Up - Vector3.TransformNormal(Vector3.Right, middle.WorldTransform)).LengthSquared(), 4);

            TSceneNode scaled = new TSceneNode("scaled");
            scaled.AddEntity(new TEntity { BoundingSphereVolume = new BoundingSphere { Radius = 3 } });
            scaled.SetScale(2f);
            scaled.AddEntity(new TEntity { BoundingSphereVolume = new BoundingSphere { Radius = 1 } });
            scaled.SetScale(2f);
            // Calling SetScale(2) twice must not compound: the expected radius is 3 * 2 = 6, not
            // 12, and the later sphere of radius 1 does not enlarge it.
            Assert.Equal(6f, scaled.BoundingSphereVolume.Radius);
        }

        [Fact]
        public void BodiesNeitherDriftAsleepNorLosePushesToCoincidingCentres()
        {
            Vector3 gravity = TPhysicsWorld.sGravity;
            // Gravity is zeroed so that the bodies move only by the pushes given; it is restored
            // once both bodies have stepped.
            TPhysicsWorld.sGravity = Vector3.Zero;
            TBody sleeper = new TBody();
            Vector3 push = Vector3.Up;
            // Five physics steps with a single Up push at step 2. The sleeper must end inactive,
            // but at exactly Up, with no drift after the push.
            for (int step = 0; step < 5; step++)
            {
                sleeper.PrepareCollisionPhase(1 / 60f);
                if (step == 2)
                    sleeper.AddCollisionOffset(ref push);
                sleeper.ResolveCollisionResult(1 / 60f);
            }

            TBody body = new TBody();
            body.AddShape(new TShape(Vector3.One));
            body.UpdateShapes();
            TBody wall = new TBody { IsStatic = true };
            wall.AddShape(new TShape(Vector3.One));
            // The first wall shape shares the body's centre, so it gives no direction. The second,
            // at x 1.5, overlaps the body from the right. The test expects the body to end at x -1
            // with its pushes kept.
            wall.AddShape(new TShape(new Vector3(1.5f, 0, 0), Vector3.One));
            wall.UpdateShapes();
            body.PrepareCollisionPhase(1 / 60f);
            body.ProcessCollisionWithStaticBodies(new List<TBody> { wall }, 1 / 60f);
            body.ResolveCollisionResult(1 / 60f);
            TPhysicsWorld.sGravity = gravity;

            Assert.False(sleeper.IsActive);
            Assert.Equal(Vector3.Up, sleeper.Position);
            Assert.Equal(new Vector3(-1, 0, 0), body.Position);
        }
    }
}

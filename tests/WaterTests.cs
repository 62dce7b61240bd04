/*
 * Runs a freshly started level, teleports the player into and out of the water, advances it by one
 * frame time, and checks the head's water flags, the camera mode, and how the water mesh changes
 * while the head is submerged. Each test starts its own level, so no state carries over between
 * tests. The last test covers a usable object that refuses use once locked.
 */
using Assets.Scripts.Controllers.PlayerControllers;
using Example;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class WaterTests
    {
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void HeadGoesUnderwaterAndBackAsThePlayerWalksThroughTheWater(bool throughDummyHead)
        {
            var level = Program.StartLevel();
            var water = level.Water;
            water.SetWaterQuality(1);
            Assert.True(water.WaterMeshHiQuality.gameObject.activeSelf);
            Assert.False(water.WaterMeshOld.gameObject.activeSelf);
            // Only one of the two head colliders is enabled per run, so each must produce the same
            // water transitions on its own.
            level.Head.GetComponent<BoxCollider>().enabled = !throughDummyHead;
            level.DummyHead.GetComponent<BoxCollider>().enabled = throughDummyHead;
            var mesh = water.WaterMeshHiQuality;
            // Recorded before any walking, so later position checks measure offsets from the
            // resting surface height.
            var surfaceY = mesh.transform.localPosition.y;

            WalkTo(level, new Vector3(0f, 0.5f, 40f));
            Assert.True(level.Head.IsInWater);
            Assert.False(level.Head.IsUnderWater);

            WalkTo(level, new Vector3(0f, -2f, 40f));
            Assert.True(level.Head.IsUnderWater);
            Assert.Equal(PlayerCameraMode.Underwater, level.Player.PlayerCameraFxController.CameraMode);
            // Underwater the high-quality mesh is turned 180 degrees about z and raised 0.3 above
            // the recorded surface.
            Assert.Equal(180f, mesh.transform.localEulerAngles.z, 3);
            Assert.Equal(surfaceY + 0.3f, mesh.transform.localPosition.y, 4);
            Assert.Equal(0.25f, mesh.material.GetFloat("Density"));
            Assert.Equal(-1, mesh.GetComponent<RenderQueueWaterEditor>().renderQueueIndex);

            WalkTo(level, new Vector3(0f, 0.5f, 40f));
            Assert.False(level.Head.IsUnderWater);
            Assert.Equal(PlayerCameraMode.Normal, level.Player.PlayerCameraFxController.CameraMode);
            Assert.Equal(0f, mesh.transform.localEulerAngles.z, 3);
            Assert.Equal(surfaceY, mesh.transform.localPosition.y, 4);
            // After surfacing the render queue index goes from -1 back to 2800.
            Assert.Equal(2800, mesh.GetComponent<RenderQueueWaterEditor>().renderQueueIndex);

            WalkTo(level, Vector3.zero);
            Assert.False(level.Head.IsInWater);
        }

        [Fact]
        public void OldWaterMeshHidesWhileTheHeadIsUnderwater()
        {
            var level = Program.StartLevel();
            level.Water.SetWaterQuality(0);
            Assert.True(level.Water.WaterMeshOld.gameObject.activeSelf);
            Assert.False(level.Water.WaterMeshHiQuality.gameObject.activeSelf);

            WalkTo(level, new Vector3(0f, -2f, 40f));
            // This checks the old mesh's enabled flag, not its object's active state.
            Assert.False(level.Water.WaterMeshOld.enabled);
            WalkTo(level, Vector3.zero);
            Assert.True(level.Water.WaterMeshOld.enabled);
        }

        [Fact]
        public void UsableObjectWorksUnlessLocked()
        {
            var level = Program.StartLevel();
            Assert.True(level.UsableObject.Use(level.Player));
            level.UsableObject.Locked = true;
            Assert.False(level.UsableObject.Use(level.Player));
        }

        /// <summary>
        /// Advancing by Level.FrameTime lets the level react to the teleport before the caller
        /// asserts.
        /// </summary>
        private static void WalkTo(Level level, Vector3 position)
        {
            level.Player.transform.position = position;
            level.Frames(Level.FrameTime);
        }
    }
}

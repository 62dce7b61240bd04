/*
 * Drives the level's fish through its busy and free states. A busy fish swims away from where it
 * is set, keeps its depth and plays its animation. It measures a real distance to the fishing rod
 * only once a rod controller is the player's current item. Freed, it returns to the origin, and
 * two hatchet hits kill it and turn it into a world item. Two seeded runs check that it turns back
 * before ground below its target and still moves when an obstacle is close.
 */
using Assets.Scripts.Controllers.PlayerControllers.ItemControllers;
using Assets.Scripts.Controllers.World.Base;
using Assets.Scripts.Models.FactoryManager;
using Assets.Scripts.Models.MultiplayerWorld;
using Example;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class FishTests
    {
        [Fact]
        public void BusyFishSwimsParksWhenFreeAndBecomesAWorldItemWhenKilled()
        {
            var level = Program.StartLevel();
            var fish = level.Fish;
            fish.SetBusy(true);
            fish.SetPosition(new Vector3(0f, -5f, 40f));
            level.Frames(1f);
            Assert.NotEqual(new Vector3(0f, -5f, 40f), fish.transform.position);
            Assert.Equal(-5f, fish.transform.position.y, 3);
            Assert.True(fish.GetComponent<Animation>().isPlaying);
            Assert.True(fish.IsFarFromPlayer());
            // With no rod equipped, the squared distance reads 1000.
            Assert.Equal(1000f, fish.SqrDistToFishingRod);

            var rod = level.Player.gameObject.AddComponent<RodItemController>();
            // Putting the rod's last in-water position on the fish brings the squared distance
            // under 0.1 after one frame.
            rod.PrevInWaterPos = fish.transform.position;
            level.Player.PlayerEquipmentController.CurrentItemController = rod;
            level.Frames(Level.FrameTime);
            Assert.True(fish.SqrDistToFishingRod < 0.1f);

            fish.SetBusy(false);
            level.Frames(Level.FrameTime);
            Assert.Equal(Vector3.zero, fish.transform.position);
            Assert.False(fish.IsFarFromPlayer());

            // One hit at power 0.2 leaves the fish alive; the second kills it, stops its animation
            // and sets its local z angle to 90.
            fish.Hit(ItemBasePool.GetItem("metal_hatchet"), 0.2f);
            Assert.False(fish.IsDead);
            fish.Hit(ItemBasePool.GetItem("metal_hatchet"), 0.2f);
            Assert.True(fish.IsDead);
            Assert.False(fish.GetComponent<Animation>().isPlaying);
            Assert.Equal(90f, fish.transform.localEulerAngles.z, 3);
            var worldItem = fish.GetComponent<WorldItem>();
            Assert.Equal("raw_sea_bream", worldItem.ItemHolder.Item.Names[0]);
            Assert.Contains(worldItem, WorldObjectsPool.WorldItems.Values);
        }

        [Fact]
        public void FishTurnsBackWhereGroundLiesWithinReachBelowItsTarget()
        {
            // The seed fixes the swim path, and for 600 frames the fish must never pass x = 1.
            Random.InitState(3);
            var level = Program.StartLevel();
            level.Fish.SetBusy(true);
            level.Fish.SetPosition(new Vector3(0f, -5f, 40f));
            for (var frame = 0; frame < 600; frame++)
            {
                level.Frames(Level.FrameTime);
                Assert.True(level.Fish.transform.position.x <= 1f, "over the shelf at " + level.Fish.transform.position);
            }
        }

        [Fact]
        public void FishHeadingIntoAnObstacleCloseByStillSwims()
        {
            Random.InitState(2);
            var level = Program.StartLevel();
            level.Fish.SetBusy(true);
            level.Fish.SetPosition(new Vector3(0.9f, -7f, 40f));
            level.Frames(3f);
            Assert.NotEqual(new Vector3(0.9f, -7f, 40f), level.Fish.transform.position);
        }
    }
}

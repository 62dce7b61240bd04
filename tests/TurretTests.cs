/*
 * Tests the level's turret. It detects and shoots a player placed in its view, stops firing and
 * sweeps when the player leaves, and after three rifle hits explodes, swaps to its broken model
 * and hurts and pushes a nearby player. Theories cover the firing cone, the blast range, mounting
 * by turret type and the gun's fixed tilt.
 */
using Assets.Scripts.Controllers.World.Base;
using Assets.Scripts.Controllers.World.Technics.Turret;
using Assets.Scripts.Models.FactoryManager;
using Example;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class TurretTests
    {
        [Fact]
        public void TurretShootsThePlayerItSeesPatrolsAndExplodes()
        {
            var level = Program.StartLevel();
            var turret = level.Turret;
            var stats = level.Player.PlayerStatsController;

            // The turret patrols from its first frame, so the player walks up to where it looks.
            level.Player.transform.position = turret.transform.position + turret.transform.forward * 10f;
            level.Frames(2f);
            Assert.Same(level.Player.transform, Assert.Single(turret.GetComponent<FieldOfView>().DetectedTargetsList));
            Assert.True(stats.Hp < 100f);
            // Hp is a multiple of AttackPoints, so damage arrives only in steps of that size.
            Assert.Equal(0f, stats.Hp % turret.AttackPoints);
            Assert.True(Vector3.Angle(turret.FireEffect.transform.forward, level.Player.transform.position - turret.transform.position) < 1f);

            // With the player at the origin, the turret runs 1 s before hp and heading are
            // sampled; over the next 6 s it sees no one, deals no damage and turns.
            level.Player.transform.position = Vector3.zero;
            level.Frames(1f);
            var hp = stats.Hp;
            var forward = turret.transform.forward;
            level.Frames(6f);
            Assert.Empty(turret.GetComponent<FieldOfView>().DetectedTargetsList);
            Assert.Equal(hp, stats.Hp);
            Assert.NotEqual(forward, turret.transform.forward);

            // Three hits at power 1 destroy it; the blast takes 10 hp from the player at (100, 0,
            // 3) and within 1 s has pushed them past z = 4. Further hits leave life at 0.
            level.Player.transform.position = new Vector3(100f, 0f, 3f);
            var rifle = ItemBasePool.GetItem("rifle");
            turret.Hit(rifle, 1f);
            turret.Hit(rifle, 1f);
            Assert.Equal(TurrelState.Enabled, turret.State);
            turret.Hit(rifle, 1f);
            Assert.Equal(TurrelState.Destroyed, turret.State);
            Assert.Equal(0f, turret.CurrentLifePoints);
            Assert.True(turret.Explosion.isPlaying);
            Assert.False(turret.TurelModel.activeSelf);
            Assert.True(turret.BrokenTurelModel.activeSelf);
            Assert.Equal(hp - 10f, stats.Hp);

            level.Frames(1f);
            Assert.True(level.Player.transform.position.z > 4f);
            turret.Hit(rifle, 1f);
            Assert.Equal(0f, turret.CurrentLifePoints);
        }

        [Theory]
        [InlineData(3f, true)]
        [InlineData(8f, false)]
        public void TurretFiresOnlyWithinThirtyDegreesOfItsMuzzle(float playerHeight, bool shot)
        {
            var level = Program.StartLevel();
            var turret = level.Turret.transform;
            // Eight units ahead, a height of 3 puts the player about 20.6 degrees off the turret's
            // forward, and a height of 8 puts them at 45, so both are detected but only the first
            // is shot.
            level.Player.transform.position = turret.position + turret.forward * 8f + Vector3.up * playerHeight;
            level.Frames(2f);

            Assert.NotEmpty(level.Turret.GetComponent<FieldOfView>().DetectedTargetsList);
            Assert.Equal(shot, level.Player.PlayerStatsController.Hp < 100f);
        }

        [Theory]
        [InlineData(3.9f, true)]
        [InlineData(4.1f, false)]
        public void BlastReachesOnlyAPlayerWithinFourUnits(float distance, bool reached)
        {
            var level = Program.StartLevel();
            level.Player.transform.position = new Vector3(100f, 0f, -distance);
            // One hit at power 3 destroys the turret at once; a reached player loses hp and is
            // pushed more than 0.5 further along -z.
            level.Turret.Hit(ItemBasePool.GetItem("rifle"), 3f);
            level.Frames(1f);

            Assert.Equal(reached, level.Player.PlayerStatsController.Hp < 100f);
            Assert.Equal(reached, level.Player.transform.position.z < -distance - 0.5f);
        }

        [Theory]
        [InlineData(TurrelType.FirstType, 1f)]
        [InlineData(TurrelType.SecondType, -1f)]
        public void TurretStandsOrHangsByTypeAndKeepsItsPlacedHeading(TurrelType type, float upY)
        {
            var level = Level.Load();
            var turret = level.Turret;
            turret.Type = type;
            turret.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
            // No frame runs here, so Initialize is called by hand after type and heading are set;
            // the 90 degree yaw must give forward x = 1, while SecondType turns up downward.
            turret.Initialize(level.Player);

            Assert.Equal(upY, turret.transform.up.y, 3);
            Assert.Equal(1f, turret.transform.forward.x, 3);
        }

        [Fact]
        public void GunKeepsItsMountingTiltWhileItAims()
        {
            var level = Level.Load();
            // A 10 degree local x tilt on the gun must still read 10 after a frame of aiming.
            level.Turret.Gun.transform.localEulerAngles = new Vector3(10f, 0f, 0f);
            level.Frames(Level.FrameTime);

            Assert.Equal(10f, level.Turret.Gun.transform.localEulerAngles.x, 2);
        }
    }
}

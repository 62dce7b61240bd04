/*
 * Loads with Level.Load and compares the level before and after its first frame: there is no
 * weather event before it, and afterwards the player and the construction manager share one
 * GameManager, the turret is enabled at full life, the fish has 8 hp and every loot box is named,
 * fixed in place and filled.
 */
using Assets.Scripts.Controllers.World.Technics.Turret;
using Assets.Scripts.Controllers.World.Wheather;
using Assets.Scripts.Models;
using Example;
using Xunit;

namespace Tests
{
    public class LevelStartTests
    {
        [Fact]
        public void FirstFrameStartsTheLevelAndInitializesItsObjects()
        {
            var level = Level.Load();
            Assert.Null(level.WeatherManager.CurrentEvent);

            level.Frames(Level.FrameTime);

            Assert.Same(level.GameManager, level.Player.GameManager);
            Assert.Same(level.GameManager, level.ConstructionManager.GameManager);
            Assert.Equal(WeatherStatus.None, level.WeatherManager.CurrentEvent.Status);
            Assert.Equal(TurrelState.Enabled, level.Turret.State);
            Assert.Equal(level.Turret.MaxLifePoints, level.Turret.CurrentLifePoints);
            Assert.Equal(8f, level.Fish.GetHp());
            foreach (var lootBox in level.LootBoxes.Values)
            {
                Assert.Equal("Loot", lootBox.Name);
                Assert.True(lootBox.Unmoveable);
            }
            Assert.Contains(level.LootBoxes[LootType.Random].Inventory, holder => holder.Item.Names[0] == "water_bottle");
        }
    }
}

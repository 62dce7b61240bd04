/*
 * Checks the loot boxes that the level fills at start and refills on each Init call with the
 * GameManager: slot limits, stack counts and amounts, the fixed contents of the random and fuel
 * boxes, a day cap on the reward tier, and the gas can's fill range.
 */
using System.Linq;
using Assets.Scripts.Models;
using Assets.Scripts.Models.Items;
using Example;
using Xunit;

namespace Tests
{
    public class LootTests
    {
        [Fact]
        public void LootBoxesRollTheirContentsWhenTheLevelStarts()
        {
            var level = Program.StartLevel();
            foreach (var lootBox in level.LootBoxes.Values)
            {
                Assert.Equal(8, lootBox.MaxSlots);
                Assert.InRange(lootBox.Inventory.Count, 0, 10);
                Assert.All(lootBox.Inventory, holder => Assert.True(holder.Amount > 0));
            }

            var randomBox = level.LootBoxes[LootType.Random];
            Assert.Equal(1, randomBox.Inventory.Single(holder => holder.Item.Names[0] == "water_bottle").Amount);
            Assert.Equal(1, randomBox.Inventory.Single(holder => holder.Item.Names[0] == "canned_food_fish").Amount);

            var fuelBox = level.LootBoxes[LootType.GasStationFuel];
            Assert.Equal(new[] { "gas_can_medium", "fuel_cell" }, fuelBox.Inventory.Select(holder => holder.Item.Names[0]));
            Assert.IsType<LiquidCanItemHolder>(fuelBox.Inventory[0]);
        }

        [Fact]
        public void RewardTierIsCappedAtSixDays()
        {
            var level = Program.StartLevel();
            // With 1000 in-game days the tier counts as capped, and more than 10 of 40 rolls must
            // give over two stacks.
            level.Player.PlayerStatsController.TotalInGameDays = 1000;
            var randomBox = level.LootBoxes[LootType.Random];
            var rolledRewards = 0;
            for (var roll = 0; roll < 40; roll++)
            {
                randomBox.Init(level.GameManager);
                rolledRewards += randomBox.Inventory.Count > 2 ? 1 : 0;
            }
            Assert.True(rolledRewards > 10);
        }

        [Fact]
        public void GasCanIsFilledBetweenTenAndSeventyPercent()
        {
            var level = Program.StartLevel();
            var fuelBox = level.LootBoxes[LootType.GasStationFuel];
            for (var roll = 0; roll < 40; roll++)
            {
                fuelBox.Init(level.GameManager);
                var gasCan = (LiquidCanItemHolder) fuelBox.Inventory[0];
                // The bounds are 10% and 70% of 20, that is 2 and 14.
                Assert.InRange(gasCan.FluidAmount, 0.1f * 20f, 0.7f * 20f);
            }
        }
    }
}

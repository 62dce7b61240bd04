/*
 * Fills a loot container with items chosen by its LootBoxType when it is initialized. Init runs
 * the base setup first. SetReward then builds InitialItems and MaxSlots, SpawnInventory(true) runs
 * next, and only after that does SpawnGas add fuel items straight into _inventory. Random and
 * BunkerRoom boxes roll a reward tier that grows with the player's total in-game days, and
 * GasStation boxes get a fixed set of items with random counts. GasStationFuel boxes get no
 * InitialItems at all, only the gas can and fuel cell from SpawnGas.
 */
using System.Collections.Generic;
using Assets.Scripts.Controllers;
using Assets.Scripts.Controllers.World.Base;
using Assets.Scripts.Models.Items;
using UnityEngine;

namespace Assets.Scripts.Models {
    public class LootInventoryBox : InventoryBox {

        /// <summary>
        /// Selects which branch of SetReward and SpawnGas applies; a type with no branch leaves
        /// InitialItems empty.
        /// </summary>
        public LootType LootBoxType;

        public override void Init(GameManager gameManager)
        {
            base.Init(gameManager);
            SetReward();
            // Runs after SetReward so the freshly built InitialItems and MaxSlots are already set.
            SpawnInventory(true);
            SpawnGas();
            Unmoveable = true;
        }

        private void SpawnGas() {
            if(LootBoxType != LootType.GasStationFuel) return;

            LiquidCanItemHolder gasCanItemHolder = FactoryManager.ItemHolderFactory.GetItem("gas_can_medium", 1, 1f) as LiquidCanItemHolder;

            var canVolume = (gasCanItemHolder.Item as ItemFluidCan).CanVolume;
            // Fills the can to a random 10 to 70 percent of its volume; for a volume of 10 the
            // amount lands between 1 and 7.
            gasCanItemHolder.FluidAmount = canVolume * UnityEngine.Random.Range(0.1f, 0.7f);

            _inventory.Add(gasCanItemHolder);

            ItemHolder fuelItemHolder = FactoryManager.ItemHolderFactory.GetItem("fuel_cell", 1, 1f);
            _inventory.Add(fuelItemHolder);
        }



        /// <summary>
        /// Replaces InitialItems with a new dictionary on every call, so earlier contents are
        /// dropped; a later write to the same key overwrites an earlier one.
        /// </summary>
        private void SetReward() {
            MaxSlots = 8;
            InitialItems = new Dictionary<string, int>();
            if(LootBoxType == LootType.Random) {
                // The integer Range excludes its upper bound, so Range(1,2) yields 1.
                InitialItems["water_bottle"] = UnityEngine.Random.Range(1,2);
                InitialItems["canned_food_fish"] = UnityEngine.Random.Range(1,2);
                // Tiers add items cumulatively, and higher tiers need more in-game days; tier 5 is
                // possible only once at least six days have passed.
                int rewardType = GetRewardType();
                if(rewardType == 0) {
                    AddItem("stone_hatchet", 0, 1);
                }
                if(rewardType == 1) {
                    AddItem("metal_hatchet", 0, 1);
                    AddItem("plasma", 0, 1);
                }
                if(rewardType == 2) {
                    AddItem("wood_plank", 0, 6);
                    AddItem("glass_fragment", 0, 11);
                }
                if(rewardType == 3) {
                    AddItem("wood_plank", 5, 16);
                    AddItem("glass_fragment", 4, 18);
                }
                if(rewardType == 4) {
                    AddItem("wood_plank", 5, 16);
                    AddItem("glass_fragment", 4, 18);
                    AddItem("gunpowder", 12, 16);
                }
                if(rewardType == 5) {
                    AddItem("wood_plank", 5, 16);
                    AddItem("glass_fragment", 4, 18);
                    AddItem("metal_fragment", 12, 16);
                }
            } else if (LootBoxType == LootType.BunkerRoom) {
                InitialItems["water_bottle"] = UnityEngine.Random.Range(1,2);
                InitialItems["canned_food_fish"] = UnityEngine.Random.Range(1,2);
                int rewardType = GetRewardType();
                if(rewardType == 0) {
                    AddItem("torch", 0, 1);
                }
                if(rewardType == 1) {
                    AddItem("metal_hatchet", 0, 1);
                    AddItem("plasma", 0, 1);
                }
                if(rewardType == 2) {
                    AddItem("wood_plank", 2, 6);
                    AddItem("glass_fragment", 1, 11);
                    AddItem("fuel_item", 0, 1);
                }
                if(rewardType == 3) {
                    AddItem("wood_plank", 5, 16);
                    AddItem("glass_fragment", 4, 18);
                    AddItem("ammo_pistol", 0, 20);
                }
                if(rewardType == 4) {
                    AddItem("wood_plank", 5, 16);
                    AddItem("glass_fragment", 4, 18);
                    AddItem("gunpowder", 12, 16);
                    AddItem("ammo_rifle", 0, 15);
                }
                if(rewardType == 5) {
                    AddItem("wood_plank", 5, 16);
                    AddItem("glass_fragment", 4, 18);
                    AddItem("metal_fragment", 12, 16);
                    AddItem("rifle", 0, 1);
                }
            } else if(LootBoxType == LootType.GasStation) {
                AddItem("water_bottle", 0, 2);
                AddItem("canned_food_fish", 0, 1);
                AddItem("metal_fragment", 0, 16);
                AddItem("wood_plank", 0, 6);
                AddItem("glass_fragment", 0, 8);
            }
            Name = "Loot";
        }
        
        /// <summary>
        /// Adds one to the exclusive integer bound so maxAmount is inclusive: (5, 16) gives 5 to
        /// 16, and a minimum of 0 can store a count of zero.
        /// </summary>
        private void AddItem(string itemId, int minAmount, int maxAmount) {
            InitialItems[itemId] = UnityEngine.Random.Range(minAmount, maxAmount + 1);
        }

        /// <summary>
        /// Caps days at 6 and draws from 0 to days minus 1: on day 3 the tier is 0, 1 or 2, and on
        /// day 0 Range(0,0) returns 0.
        /// </summary>
        private int GetRewardType()
        {
            int days = _gameManager.LevelManager.Player.PlayerStatsController.TotalInGameDays;
            if(days > 6) {  // 6 - max days for rewards
                days = 6;
            }
            return UnityEngine.Random.Range(0, days);
        }
    }
}

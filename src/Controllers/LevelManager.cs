/*
 * Initializes the level in a fixed order when GameManager starts it. The player, world,
 * electricity and construction managers come first. Then every active water volume, fish, turret
 * and loot box in the scene is initialized. Turrets receive the player instead of the GameManager.
 */
using Assets.Scripts.Controllers.Characters.PlayerControllers;
using Assets.Scripts.Controllers.World;
using Assets.Scripts.Controllers.World.Technics;
using Assets.Scripts.Controllers.World.Technics.Turret;
using Assets.Scripts.Controllers.World.Underwater;
using Assets.Scripts.Models;
using UnityEngine;

namespace Assets.Scripts.Controllers
{
    /// <summary>
    /// Holds the level's managers and initializes them and the scene's world objects in order.
    /// </summary>
    public class LevelManager : MonoBehaviour
    {
        public WorldController              WorldController;
        public PlayerViewController         Player;
        public ElectricityManager           ElectricityManager;
        public ConstructionManager          ConstructionManager;

        //------------------------------------------------------------------------------------------------------------------
        public void Initialize(GameManager gameManager)
        {
            // The player goes first, so it already holds the GameManager when the turrets receive
            // it below.
            Player.Initialize(gameManager);
            WorldController.Initialize(gameManager);
            ElectricityManager.Initialize(gameManager);
            ConstructionManager.Initialize(gameManager);

            // FindObjectsOfType scans the whole scene on each call and skips inactive objects.
            // Objects spawned or enabled later are not initialized here.
            foreach (var waterVolume in FindObjectsOfType<WaterVolumeController>())
            {
                waterVolume.Initialize(gameManager);
            }
            foreach (var fish in FindObjectsOfType<FishController>())
            {
                fish.Initialize(gameManager);
            }
            foreach (var turret in FindObjectsOfType<TurrelController>())
            {
                turret.Initialize(Player);
            }
            foreach (var lootBox in FindObjectsOfType<LootInventoryBox>())
            {
                lootBox.Init(gameManager);
            }
        }
    }
}

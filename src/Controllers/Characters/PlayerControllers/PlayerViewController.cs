/*
 * Gives the player a shared GameManager and a cached transform, applies damage with Hp clamped at
 * zero, and spawns a recipe's ingredients as world items at the player's position. Initialize must
 * run before CreateWorldObjectFromRecipe, because that method passes GameManager on to each item
 * it spawns.
 */
using Assets.Scripts.Controllers.World.Base;
using Assets.Scripts.Models.FactoryManager;
using Assets.Scripts.Models.Items;
using Assets.Scripts.Models.MultiplayerWorld;
using UnityEngine;

namespace Assets.Scripts.Controllers.Characters.PlayerControllers
{
    /// <summary>
    /// The player in the world, with the controllers of its stats, movement, equipment and camera.
    /// </summary>
    public class PlayerViewController : MonoBehaviour
    {
        public PlayerStatsController        PlayerStatsController;
        public PlayerMovementController     PlayerMovementController;
        public PlayerEquipmentController    PlayerEquipmentController;
        public PlayerCameraFxController     PlayerCameraFxController;

        public GameManager                  GameManager { get; private set; }
        public Transform                    CachedTransform { get; private set; }

        private void Awake()
        {
            // Awake runs before any Start in the scene, so this cache is set before GameManager
            // starts the level and the player is initialized.
            CachedTransform = transform;
        }

        public void Initialize(GameManager gameManager)
        {
            GameManager = gameManager;
        }

        //------------------------------------------------------------------------------------------------------------------
        public void MakeDamage(float damagePoints)
        {
            // With Hp 30 and 50 damage, Hp becomes 0 rather than -20, so IsDead holds.
            PlayerStatsController.Hp = Mathf.Max(0f, PlayerStatsController.Hp - damagePoints);
        }

        /// <summary>
        /// Drops every ingredient of the item's recipe at the player's feet.
        /// </summary>
        public void CreateWorldObjectFromRecipe(ItemBase item)
        {
            foreach (var ingredient in item.Recipe)
            {
                // One GameObject is made per recipe entry and named by the entry's key; every
                // entry is placed at the same spot, the player's current position.
                var worldItemGo = new GameObject(ingredient.Key);
                worldItemGo.transform.position = CachedTransform.position;
                var worldItem = worldItemGo.AddComponent<WorldItem>();
                worldItem.Init(GameManager, ItemHolderFactory.GetItem(ingredient.Key, ingredient.Value, 1f));
                WorldObjectsPool.AddWorldItem(worldItem, -1);
            }
        }
    }
}

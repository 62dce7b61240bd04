using Assets.Scripts.Controllers.PlayerControllers.ItemControllers;
using UnityEngine;

namespace Assets.Scripts.Controllers.Characters.PlayerControllers
{
    public class PlayerEquipmentController : MonoBehaviour
    {
        public ItemController               CurrentItemController;

        /// <summary>
        /// The held item's controller, or null with empty hands.
        /// </summary>
        public ItemController GetCurrentItemController()
        {
            return CurrentItemController;
        }
    }
}

using UnityEngine;

namespace Assets.Scripts.Controllers.PlayerControllers.ItemControllers
{
    public class RodItemController : ItemController
    {
        /// <summary>
        /// Where the float last lay in the water.
        /// </summary>
        public Vector3                      PrevInWaterPos;
    }
}

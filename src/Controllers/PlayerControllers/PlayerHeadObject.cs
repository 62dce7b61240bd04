using Assets.Scripts.Controllers.Characters.PlayerControllers;
using UnityEngine;

namespace Assets.Scripts.Controllers.PlayerControllers
{
    /// <summary>
    /// The player's head: knows whether the body is in water and whether the head is under it.
    /// </summary>
    public class PlayerHeadObject : MonoBehaviour
    {
        public PlayerViewController         Player;

        public bool                         IsInWater { get; private set; }
        public bool                         IsUnderWater { get; private set; }

        public void InWaterMode(bool inWater)
        {
            IsInWater = inWater;
        }

        public void UnderWater(bool underWater)
        {
            IsUnderWater = underWater;
        }
    }
}

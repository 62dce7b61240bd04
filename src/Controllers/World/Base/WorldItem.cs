using Assets.Scripts.Models.Items;
using UnityEngine;

namespace Assets.Scripts.Controllers.World.Base
{
    /// <summary>
    /// An item lying in the world for the player to pick up.
    /// </summary>
    public class WorldItem : MonoBehaviour
    {
        public ItemHolder                   ItemHolder { get; private set; }

        public void Init(GameManager gameManager, ItemHolder itemHolder)
        {
            ItemHolder = itemHolder;
        }
    }
}

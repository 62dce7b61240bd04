using System.Collections.Generic;
using Assets.Scripts.Controllers.World.Base;

namespace Assets.Scripts.Models.MultiplayerWorld
{
    /// <summary>
    /// Every item lying in the world, by its world id.
    /// </summary>
    public static class WorldObjectsPool
    {
        private static readonly Dictionary<int, WorldItem> _worldItems = new Dictionary<int, WorldItem>();

        public static IReadOnlyDictionary<int, WorldItem> WorldItems
        {
            get { return _worldItems; }
        }

        /// <summary>
        /// An id of -1 means the item has none yet, so it gets the lowest free one.
        /// </summary>
        public static void AddWorldItem(WorldItem worldItem, int id)
        {
            if (id < 0)
            {
                id = 0;
                while (_worldItems.ContainsKey(id))
                {
                    id++;
                }
            }
            _worldItems[id] = worldItem;
        }
    }
}

/*
 * Holds a box's stacks in _inventory. Init stores the GameManager, and SpawnInventory fills the
 * list from InitialItems, either adding to what is there or replacing it first.
 */
using System.Collections.Generic;
using Assets.Scripts.Models.FactoryManager;
using Assets.Scripts.Models.Items;
using UnityEngine;

namespace Assets.Scripts.Controllers.World.Base
{
    /// <summary>
    /// A container in the world; its contents are spawned from InitialItems, at most MaxSlots
    /// stacks.
    /// </summary>
    public class InventoryBox : MonoBehaviour
    {
        public string                           Name;
        public int                              MaxSlots;
        /// <summary>
        /// Maps each item name to a value; every entry with a positive value becomes one stack
        /// through ItemHolderFactory.
        /// </summary>
        public Dictionary<string, int>          InitialItems = new Dictionary<string, int>();
        public bool                             Unmoveable;

        protected GameManager                   _gameManager;
        protected List<ItemHolder>              _inventory = new List<ItemHolder>();

        /// <summary>
        /// Returns the list itself, so changes made through it change the box's contents.
        /// </summary>
        public IList<ItemHolder> Inventory
        {
            get { return _inventory; }
        }

        public virtual void Init(GameManager gameManager)
        {
            _gameManager = gameManager;
        }

        /// <summary>
        /// Empty stacks are skipped; items past MaxSlots are not spawned.
        /// </summary>
        public void SpawnInventory(bool clearInventory)
        {
            if (clearInventory)
            {
                _inventory.Clear();
            }
            foreach (var initialItem in InitialItems)
            {
                if (initialItem.Value <= 0)
                {
                    continue;
                }
                // The slot check counts stacks already present. With MaxSlots 3, two kept stacks
                // and clearInventory false, only one more stack is added. Dictionary enumeration
                // order decides which items are cut off.
                if (_inventory.Count >= MaxSlots)
                {
                    break;
                }
                _inventory.Add(ItemHolderFactory.GetItem(initialItem.Key, initialItem.Value, 1f));
            }
        }
    }
}

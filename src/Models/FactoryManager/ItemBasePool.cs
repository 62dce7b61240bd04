using System;
using System.Collections.Generic;
using Assets.Scripts.Models.Items;
using UnityEngine;

namespace Assets.Scripts.Models.FactoryManager
{
    /// <summary>
    /// The item definitions of Resources/Items.json, read once and found by any of their names.
    /// </summary>
    public static class ItemBasePool
    {
        private static Dictionary<string, ItemBase> _items;

        public static ItemBase GetItem(string itemName)
        {
            if (_items == null)
            {
                LoadItems();
            }
            ItemBase item;
            return _items.TryGetValue(itemName, out item) ? item : null;
        }

        /// <summary>
        /// Each entry names its item class in "Class"; the other fields are the item's values.
        /// </summary>
        private static void LoadItems()
        {
            _items = new Dictionary<string, ItemBase>();
            var itemsJson = new JSONObject(Resources.Load<TextAsset>("Items").text);
            foreach (var itemJson in itemsJson.list)
            {
                var itemType = Type.GetType(typeof(ItemBase).Namespace + "." + itemJson["Class"].str);
                var item = (ItemBase) JsonUtility.FromJson(itemJson.ToString(), itemType);
                foreach (var name in item.Names)
                {
                    _items[name] = item;
                }
            }
        }
    }
}

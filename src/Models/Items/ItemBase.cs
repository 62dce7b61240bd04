using System.Collections.Generic;

namespace Assets.Scripts.Models.Items
{
    /// <summary>
    /// An item definition from Items.json, shared by every holder of the item.
    /// </summary>
    public class ItemBase
    {
        public List<string>                 Names = new List<string>();
        public float                        DamagePoints;
        public float                        Power;
        public float                        FuelConsumption;
        public float                        PowerConsumption;
        /// <summary>
        /// Ingredient item ids with their amounts.
        /// </summary>
        public Dictionary<string, int>      Recipe = new Dictionary<string, int>();
    }
}

namespace Assets.Scripts.Models.Items
{
    public class ItemConstruction : ItemBase
    {
        public float                        MaxConditionPoints;
        /// <summary>
        /// Resource path of the prefab the construction is built from.
        /// </summary>
        public string                       Prefab;
    }
}

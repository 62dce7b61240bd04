namespace Assets.Scripts.Models.Items
{
    /// <summary>
    /// A stack of one item in an inventory or in the world.
    /// </summary>
    public class ItemHolder
    {
        public ItemBase                     Item;
        public int                          Amount;
        public float                        Condition;
    }
}

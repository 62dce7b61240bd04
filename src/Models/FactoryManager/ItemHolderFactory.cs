using Assets.Scripts.Models.Items;

namespace Assets.Scripts.Models.FactoryManager
{
    public static class ItemHolderFactory
    {
        /// <summary>
        /// A fluid can gets a LiquidCanItemHolder, which also keeps its fluid.
        /// </summary>
        public static ItemHolder GetItem(string itemId, int amount, float condition)
        {
            var item = ItemBasePool.GetItem(itemId);
            var itemHolder = item is ItemFluidCan ? new LiquidCanItemHolder() : new ItemHolder();
            itemHolder.Item = item;
            itemHolder.Amount = amount;
            itemHolder.Condition = condition;
            return itemHolder;
        }
    }
}

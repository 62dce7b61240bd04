/*
 * Item definition of a fluid can, which ItemHolderFactory gives a LiquidCanItemHolder.
 */
namespace Assets.Scripts.Models.Items
{
    public class ItemFluidCan : ItemBase
    {
        public float                        CanVolume;
    }
}

/*
 * Holder made for fluid cans, keeping the fluid amount beside the stack.
 */
namespace Assets.Scripts.Models.Items
{
    public class LiquidCanItemHolder : ItemHolder
    {
        public float                        FluidAmount;
    }
}

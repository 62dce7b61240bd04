/*
 * Kinds of base construction piece an item can describe.
 */
namespace Assets.Scripts.Models.Items
{
    public enum ConstructionObjectType
    {
        Foundation,
        Wall,
        Roof
    }
}

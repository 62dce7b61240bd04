/*
 * Kinds of construction add-on: plain decoration or an electric part.
 */
namespace Assets.Scripts.Models.Items
{
    public enum ConstructionCustomType
    {
        Decoration,
        Electric
    }
}

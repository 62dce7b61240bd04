namespace Assets.Scripts.Models.Items
{
    /// <summary>
    /// An add-on for a construction; a set ElectricPartType makes it a part of the electricity
    /// network.
    /// </summary>
    public class ItemConstructionCustom : ItemConstruction
    {
        public string                       ElectricPartType;
    }
}

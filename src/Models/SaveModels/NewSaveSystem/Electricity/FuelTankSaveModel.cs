namespace Assets.Scripts.Models.SaveModels.NewSaveSystem.Electricity
{
    public class FuelTankSaveModel : BaseSceneSaveModel
    {
        public int                          FuelCellsAmount;
        /// <summary>
        /// "none" when the tank had no unit.
        /// </summary>
        public string                       EcuId;
    }
}

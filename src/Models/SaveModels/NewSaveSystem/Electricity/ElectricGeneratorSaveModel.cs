namespace Assets.Scripts.Models.SaveModels.NewSaveSystem.Electricity
{
    public class ElectricGeneratorSaveModel : BaseSceneSaveModel
    {
        /// <summary>
        /// JsonUtility writes public fields only; a property here would not be saved.
        /// </summary>
        public string                       EcuId;
    }
}

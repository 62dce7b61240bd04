namespace Assets.Scripts.Models.SaveModels.NewSaveSystem.Electricity
{
    public class ElectricalControlUnitSaveModel : BaseSceneSaveModel
    {
        public string                       Id;
        /// <summary>
        /// JsonUtility writes these public fields; a property would not be saved.
        /// </summary>
        public int                          State;
        public float                        CurrentPowerConsumption;
    }
}

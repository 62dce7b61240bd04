namespace Assets.Scripts.Models.SaveModels.NewSaveSystem.Electricity
{
    public class ElectricConsumerSaveModel : BaseSceneSaveModel
    {
        /// <summary>
        /// JsonUtility writes public fields only, so keep saved data in fields.
        /// </summary>
        public string                       SwitchId;
    }
}

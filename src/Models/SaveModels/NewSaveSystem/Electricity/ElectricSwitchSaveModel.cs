namespace Assets.Scripts.Models.SaveModels.NewSaveSystem.Electricity
{
    public class ElectricSwitchSaveModel : BaseSceneSaveModel
    {
        public string                       LineId;
        public bool                         State;
        /// <summary>
        /// "none" when the switch had no unit; LineId may be a provisional SwitchN id.
        /// </summary>
        public string                       EcuId;
    }
}

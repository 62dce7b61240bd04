namespace Assets.Scripts.Models.SaveModels
{
    public class SceneSaveModel
    {
        /// <summary>
        /// Set while a save of the old layout is loaded.
        /// </summary>
        public static bool                  IsLegacy;
    }
}

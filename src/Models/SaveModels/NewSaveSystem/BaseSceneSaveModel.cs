namespace Assets.Scripts.Models.SaveModels.NewSaveSystem
{
    /// <summary>
    /// Base of the save models of scene objects.
    /// </summary>
    public class BaseSceneSaveModel
    {
    }
}

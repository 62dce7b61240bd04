using Assets.Scripts.Models.Interactive.Electricity.Base;
using Assets.Scripts.Models.Items;
using Assets.Scripts.Models.SaveModels.NewSaveSystem;

namespace Assets.Scripts.Controllers.World.Technics
{
    /// <summary>
    /// An electric part loaded from a save, waiting for ElectricityManager to initialize it.
    /// </summary>
    public struct ElectriciPartInitStruct
    {
        public ItemBase                     Item;
        public ElectricitySystemPart        ElectricitySystemPartGo;
        public BaseSceneSaveModel           SaveModel;
    }
}

using Assets.Scripts.Controllers;
using Assets.Scripts.Models.Items;
using Assets.Scripts.Models.SaveModels.NewSaveSystem;
using UnityEngine;

namespace Assets.Scripts.Models.Interactive.Electricity.Base
{
    /// <summary>
    /// A part of the electricity network, set up from its item and saved through its model.
    /// </summary>
    public abstract class ElectricitySystemPart : MonoBehaviour
    {
        public string PartType;

        public abstract BaseSceneSaveModel GetModel();

        public abstract void SetModel(BaseSceneSaveModel saveModel);

        public abstract void Init(GameManager gameManager, ItemBase item);

        public void SetPartTypeByItem(ItemBase item)
        {
            PartType = ((ItemConstructionCustom) item).ElectricPartType;
        }
    }
}

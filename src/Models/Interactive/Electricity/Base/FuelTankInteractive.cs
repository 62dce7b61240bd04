/*
 * Keeps a count of whole fuel cells for the control unit it is attached to. TryGetFuelCells takes
 * a requested number only when enough are left, and OnEcuChanged moves the tank from its old unit
 * to the new one. Init must run before SetModel, because SetModel looks up the saved unit through
 * the stored manager.
 */
using Assets.Scripts.Controllers;
using Assets.Scripts.Controllers.World.Technics;
using Assets.Scripts.Models.Interactive.Electricity.Base.ControlUnit;
using Assets.Scripts.Models.Items;
using Assets.Scripts.Models.SaveModels.NewSaveSystem;
using Assets.Scripts.Models.SaveModels.NewSaveSystem.Electricity;

namespace Assets.Scripts.Models.Interactive.Electricity.Base
{
    /// <summary>
    /// Holds whole fuel cells for the unit it is attached to.
    /// </summary>
    public class FuelTankInteractive : ElectricitySystemPart
    {
        public int MaxFuelAmount;
        public int CurrentFuelCellsAmount;

        public ElectricalControlUnitInteractive ParentEcu;

        private ElectricityManager _electricityManager;

        public override void Init(GameManager gameManager, ItemBase item)
        {
            _electricityManager = gameManager.LevelManager.ElectricityManager;
        }

        /// <summary>
        /// Takes the cells only when the tank holds all of them.
        /// </summary>
        public bool TryGetFuelCells(int cellsAmount)
        {
            // With 3 cells, a request for 5 returns false and leaves 3, while a request for 2
            // returns true and leaves 1.
            if (CurrentFuelCellsAmount < cellsAmount)
            {
                return false;
            }
            CurrentFuelCellsAmount -= cellsAmount;
            return true;
        }

        public void OnEcuChanged(ElectricalControlUnitInteractive newEcu)
        {
            if (ParentEcu != null)
            {
                ParentEcu.RemoveFuelTank(this);
            }

            ParentEcu = newEcu;

            // newEcu must not be null. The tank is dropped from its old unit first, so that it is
            // not listed in two units.
            ParentEcu.AddFuelTank(this);
        }

        public override BaseSceneSaveModel GetModel()
        {
            return new FuelTankSaveModel
            {
                FuelCellsAmount = CurrentFuelCellsAmount,
                EcuId = ParentEcu != null ? ParentEcu.Id : "none"
            };
        }

        public override void SetModel(BaseSceneSaveModel saveModel)
        {
            var model = (FuelTankSaveModel) saveModel;
            CurrentFuelCellsAmount = model.FuelCellsAmount;

            var parentEcu = _electricityManager.GetEcuById(model.EcuId);
            // If no unit is found, ParentEcu is left as it was before loading.
            if (parentEcu != null)
            {
                OnEcuChanged(parentEcu);
            }
        }
    }
}

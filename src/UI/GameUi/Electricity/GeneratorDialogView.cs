/*
 * Fills one text with a generator's power, its fuel use per hour, whether it is working, and the
 * id of its control unit. SetDataContext stores the generator and draws once, and Update then
 * redraws every frame while a generator is set.
 */
using Assets.Scripts.Controllers.World.Technics;
using Assets.Scripts.Models.Interactive.Electricity.Base;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.GameUi.Electricity
{
    /// <summary>
    /// Shows a generator's power, fuel use, whether it runs and its unit while the dialog is open.
    /// </summary>
    public class GeneratorDialogView : MonoBehaviour
    {
        public Text                                 InfoText;

        public ElectricGeneratorInteractive         Generator { get; private set; }
        public ElectricityManager                   ElectricityManager { get; private set; }

        public void SetDataContext(ElectricGeneratorInteractive generator, ElectricityManager electricityManager)
        {
            Generator = generator;
            ElectricityManager = electricityManager;
            Refresh();
        }

        private void Update()
        {
            if (Generator != null)
            {
                Refresh();
            }
        }

        private void Refresh()
        {
            // A generator without a unit shows "none", the same marker the save models use for a
            // missing unit.
            InfoText.text = "Power: " + Generator.Power
                + "\nFuel per hour: " + Generator.FuelConsumption
                + "\nWorking: " + Generator.IsWorking
                + "\nUnit: " + (Generator.ParentEcu != null ? Generator.ParentEcu.Id : "none");
        }
    }
}

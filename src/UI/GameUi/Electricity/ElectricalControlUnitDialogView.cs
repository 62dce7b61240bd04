/*
 * Fills one text with a control unit's state, current and maximum power, consumption, fuel, and
 * fuel use per hour. SetDataContext must be called before anything shows: it stores the unit and
 * draws once. After that, Update redraws every frame while a unit is set.
 */
using Assets.Scripts.Controllers.World.Technics;
using Assets.Scripts.Models.Interactive.Electricity.Base.ControlUnit;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.GameUi.Electricity
{
    /// <summary>
    /// Shows a control unit's state, power, consumption and fuel while the dialog is open.
    /// </summary>
    public class ElectricalControlUnitDialogView : MonoBehaviour
    {
        public Text                                 InfoText;

        public ElectricalControlUnitInteractive     ControlUnit { get; private set; }
        public ElectricityManager                   ElectricityManager { get; private set; }

        public void SetDataContext(ElectricalControlUnitInteractive controlUnit, ElectricityManager electricityManager)
        {
            ControlUnit = controlUnit;
            ElectricityManager = electricityManager;
            Refresh();
        }

        private void Update()
        {
            if (ControlUnit != null)
            {
                Refresh();
            }
        }

        private void Refresh()
        {
            // Rebuilt every frame from the unit's current values, so changes show without events;
            // each value appears in its default ToString form.
            InfoText.text = "State: " + ControlUnit.State
                + "\nPower: " + ControlUnit.CurrentProducePower + "/" + ControlUnit.MaxProducePower
                + "\nConsumption: " + ControlUnit.CurrentPowerConsumption + "/" + ControlUnit.MaxPowerConsumption
                + "\nFuel: " + ControlUnit.CurrentFuel + "/" + ControlUnit.MaxFuel
                + "\nFuel per hour: " + ControlUnit.CurrentFuelConsumptionPerHour;
        }
    }
}

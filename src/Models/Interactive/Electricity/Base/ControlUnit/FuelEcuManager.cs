/*
 * Tracks the fuel side of one control unit. It keeps totals of fuel and capacity for its connected
 * tanks and totals of fuel consumption for its generators. Each second it burns fuel out of a
 * small internal buffer. When the buffer runs empty, it pulls one fuel cell from the tanks and
 * moves the parent unit between Working and NotEnoughFuel. The parent forwards tank and generator
 * changes here, and its Update calls ManualUpdate every frame.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Models.Interactive.Electricity.Base.ControlUnit
{
    public class FuelEcuManager
    {
        #region Properties

        public ElectricalControlUnitInteractive ParentEcu { get; private set; }
        public List<FuelTankInteractive> ConnectedFuelTanks { get; private set; }

        public float MaxFuel { get; private set; }
        public float CurrentFuel { get; private set; }

        public float MaxFuelConsumption { get; private set; }

        private float _currentFuelConsumptionPerHour;

        /// <summary>
        /// Setting the hourly rate also derives the per-second rate. For example, 7.2 per hour
        /// gives 0.002 per second.
        /// </summary>
        public float CurrentFuelConsumptionPerHour
        {
            get { return _currentFuelConsumptionPerHour; }
            private set
            {
                _currentFuelConsumptionPerHour = value;
                CurrentFuelConsumptionPerSec = _currentFuelConsumptionPerHour / 3600f;
            }
        }

        public float CurrentFuelConsumptionPerSec { get; private set; }

        #endregion

        /// <summary>
        /// Counts up the seconds since the last fuel tick.
        /// </summary>
        float _getFuelTimer = 0;
        /// <summary>
        /// Fuel left from the last cell taken. Each cell adds exactly 1.
        /// </summary>
        float _currentFuelInEcu = 0;

        /// <summary>
        /// Runs only while the unit is Working or NotEnoughFuel, and acts at most once per second.
        /// The timer resets to 0, so any time past one second is dropped. A tick either refills an
        /// empty buffer or burns from it, never both. Example at 0.25 per second: 1 → 0.75 → 0.5 →
        /// 0.25 → 0, and the next tick takes a new cell.
        /// </summary>
        public void ManualUpdate()
        {
            if (ParentEcu.State != EcuState.Working && ParentEcu.State != EcuState.NotEnoughFuel)
                return;

            _getFuelTimer += Time.deltaTime;

            if (_getFuelTimer >= 1f)
            {
                _getFuelTimer = 0;

                if (_currentFuelInEcu <= 0)
                {
                    var isHaveFuelCells = RemoveFuelCell();

                    if (!isHaveFuelCells)
                    {
                        // Only a running unit is marked short of fuel. Other states are left
                        // alone.
                        if (ParentEcu.State == EcuState.Working)
                        {
                            ParentEcu.ChangeStateTo(EcuState.NotEnoughFuel);
                        }
                    }
                    else
                    {
                        if (ParentEcu.State == EcuState.NotEnoughFuel)
                        {
                            ParentEcu.ChangeStateTo(EcuState.Working);
                        }

                        _currentFuelInEcu++;
                    }
                }
                else
                {
                    _currentFuelInEcu -= ParentEcu.CurrentFuelConsumptionPerSec;
                    Debug.Log("CurrentFuelInEcu" + _currentFuelInEcu);
                }
            }
        }

        /// <summary>
        /// Tries the tanks in the order they were connected, and the first one that gives up a cell
        /// wins. CurrentFuel is rebuilt from every tank whether or not a cell was found.
        /// </summary>
        public bool RemoveFuelCell()
        {
            foreach (var fuelTank in ConnectedFuelTanks)
            {
                if (fuelTank.TryGetFuelCells(1))
                {
                    RefreshCurrentFuelLevel();
                    return true;
                }
            }

            RefreshCurrentFuelLevel();
            return false;
        }

        public FuelEcuManager(ElectricalControlUnitInteractive parentControlUnit)
        {
            ParentEcu = parentControlUnit;
            ConnectedFuelTanks = new List<FuelTankInteractive>();

            MaxFuel = CurrentFuel = MaxFuelConsumption = CurrentFuelConsumptionPerHour = 0;
        }

        #region FuelTank

        /// <summary>
        /// A tank that is already connected is ignored, so its amounts are never counted twice.
        /// </summary>
        public void AddFuelTank(FuelTankInteractive newFuelTank)
        {
            if (ConnectedFuelTanks.Contains(newFuelTank))
                return;
            Debug.Log("ECU:AddFuelTank");
            RefreshMaxFuelLevel(newFuelTank, true);
            ConnectedFuelTanks.Add(newFuelTank);
        }

        public void RemoveFuelTank(FuelTankInteractive removableFuelTank)
        {
            if (!ConnectedFuelTanks.Contains(removableFuelTank))
                return;
            Debug.Log("ECU:RemoveFuelTank");
            RefreshMaxFuelLevel(removableFuelTank, false);
            ConnectedFuelTanks.Remove(removableFuelTank);
        }
        #endregion

        #region Fuel Refresh

        /// <summary>
        /// Adjusts the totals by this tank's amounts at this moment instead of re-summing every
        /// tank. RefreshCurrentFuelLevel later rebuilds CurrentFuel from all tanks.
        /// </summary>
        public void RefreshMaxFuelLevel(FuelTankInteractive fuelTank, bool toAdd)
        {
            if (toAdd)
            {
                MaxFuel += fuelTank.MaxFuelAmount;
                CurrentFuel += fuelTank.CurrentFuelCellsAmount;
            }
            else
            {
                MaxFuel -= fuelTank.MaxFuelAmount;
                CurrentFuel -= fuelTank.CurrentFuelCellsAmount;
            }

            Debug.Log("ECU:RefreshFuelLevel " + CurrentFuel + "/" + MaxFuel);
        }

        public void RefreshCurrentFuelLevel()
        {
            CurrentFuel = 0;
            foreach (var fuelTank in ConnectedFuelTanks)
            {
                CurrentFuel += fuelTank.CurrentFuelCellsAmount;
            }

            Debug.Log("ECU:RefreshFuelLevel " + CurrentFuel + "/" + MaxFuel);
        }

        /// <summary>
        /// MaxFuelConsumption is the sum of FuelConsumption over every connected generator, whether
        /// or not it is running.
        /// </summary>
        public void RefreshMaxFuelConsumtion(ElectricGeneratorInteractive generator, bool toAdd)
        {
            if (toAdd)
            {
                MaxFuelConsumption += generator.FuelConsumption;
            }
            else
            {
                MaxFuelConsumption -= generator.FuelConsumption;
            }

            Debug.Log("ECU:RefreshMaxFuelConsumption " + CurrentFuelConsumptionPerHour + "/" + MaxFuelConsumption);
        }

        /// <summary>
        /// Relies on IsWorking already holding the new state: a running generator adds its rate and
        /// a stopped one subtracts it. It must therefore be called once per start or stop, after
        /// the flag has flipped.
        /// </summary>
        public void RefreshCurrentFuelConsumption(ElectricGeneratorInteractive generator)
        {
            if (generator.IsWorking)
            {
                CurrentFuelConsumptionPerHour += generator.FuelConsumption;
            }
            else
            {
                CurrentFuelConsumptionPerHour -= generator.FuelConsumption;
            }

            Debug.Log("ECU:RefreshCurrentFuelConsumption " + CurrentFuelConsumptionPerHour + "/" + MaxFuelConsumption);
        }



        #endregion
        
    }
}

/*
 * Tracks the power side of one control unit. It keeps the generators split into enabled and
 * disabled lists, the total and running output, and the load reported by switches. Every load
 * change goes through OnPowerConsumptionChanged, which checks the load against total capacity. It
 * then starts or stops generators in OptimizeProducePower and sets the parent's state. Starting or
 * stopping a generator here also updates the fuel manager's consumption through the parent unit.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Models.Interactive.Electricity.Base.ControlUnit
{
    public class PowerEcuManager
    {
        #region Properties

        public ElectricalControlUnitInteractive ParentEcu { get; private set; }

        /// <summary>
        /// Every generator attached to this unit. EnabledGenerators and DisabledGenerators split it
        /// by whether the generator runs.
        /// </summary>
        public List<ElectricGeneratorInteractive> ConnectedGenerators { get; private set; }
        public List<ElectricGeneratorInteractive> EnabledGenerators { get; private set; }
        public List<ElectricGeneratorInteractive> DisabledGenerators { get; private set; }

        public float MaxProducePower { get; private set; }
        public float CurrentProducePower { get; private set; }
        public float CurrentPowerConsumption { get; private set; }

        /// <summary>
        /// Recomputed on each read as the sum of every connected switch's CurrentPowerConsumption,
        /// whether the switch is on or off.
        /// </summary>
        public float MaxPowerConsumption
        {
            get
            {
                var powerConsumption = 0f;
                foreach (var switchItem in ParentEcu.ConnectedSwitches)
                {
                    powerConsumption += switchItem.Value.CurrentPowerConsumption;
                }

                return powerConsumption;
            }
        }

        #endregion

        #region Generator

        /// <summary>
        /// Updates output and fuel totals before the generator joins the lists. The running-only
        /// totals are touched only if the generator is already running.
        /// </summary>
        public void AddGenerator(ElectricGeneratorInteractive newGenerator)
        {
            Debug.Log("ECU:AddGenerator:");
            RefreshMaxProducePower(newGenerator, true);

            if (newGenerator.IsWorking)
            {
                RefreshCurrentProducePower(newGenerator);
            }

            ParentEcu.RefreshMaxFuelConsumtion(newGenerator, true);

            if (newGenerator.IsWorking)
            {
                ParentEcu.RefreshCurrentFuelConsumption(newGenerator);
            }

            AddGeneratorToLists(newGenerator);
        }

        /// <summary>
        /// A running generator is stopped first, so that its running output and fuel use are taken
        /// back out before its capacity is removed.
        /// </summary>
        public void RemoveGenerator(ElectricGeneratorInteractive removableGenerator)
        {
            Debug.Log("ECU:RemoveGenerator:");
            if (removableGenerator.IsWorking)
            {
                DisableGenerator(removableGenerator);
            }

            RefreshMaxProducePower(removableGenerator, false);

            ParentEcu.RefreshMaxFuelConsumtion(removableGenerator, false);

            RemoveGeneratorFromLists(removableGenerator);
        }

        private void AddGeneratorToLists(ElectricGeneratorInteractive newGenerator)
        {
            ConnectedGenerators.Add(newGenerator);
            if (newGenerator.IsWorking)
            {
                EnabledGenerators.Add(newGenerator);
                // The sort is ascending by Power.
                EnabledGenerators.Sort((first, second) => first.Power.CompareTo(second.Power));
            }
            else
            {
                DisabledGenerators.Add(newGenerator);
            }
        }

        private void RemoveGeneratorFromLists(ElectricGeneratorInteractive removableGenerator)
        {
            ConnectedGenerators.Remove(removableGenerator);
            EnabledGenerators.Remove(removableGenerator);
            DisabledGenerators.Remove(removableGenerator);
        }

        private void RefreshMaxProducePower(ElectricGeneratorInteractive generator, bool toAdd)
        {
            if (toAdd)
            {
                MaxProducePower += generator.Power;
            }
            else
            {
                MaxProducePower -= generator.Power;
            }

            // Once no capacity is left (zero or below), the unit is forced to NotEnoughPower,
            // which also clears MainSwitch.
            if (MaxProducePower <= 0)
            {
                ParentEcu.ChangeStateTo(EcuState.NotEnoughPower);
            }
            Debug.Log("ECU:RefreshProducePower " + CurrentProducePower + "/" + MaxProducePower);
        }

        private void RefreshCurrentProducePower(ElectricGeneratorInteractive generator)
        {
            if (generator.IsWorking)
            {
                CurrentProducePower += generator.Power;
            }
            else
            {
                CurrentProducePower -= generator.Power;
            }

            // Output appearing while the unit sits in NotEnoughPower with MainSwitch off switches
            // the unit to Working, and that sets MainSwitch.
            if (!ParentEcu.MainSwitch && ParentEcu.State == EcuState.NotEnoughPower && CurrentProducePower > 0)
            {
                ParentEcu.ChangeStateTo(EcuState.Working);
            }

            Debug.Log("ECU:RefreshCurrentProducePower " + CurrentProducePower + "/" + MaxProducePower);
        }
        #endregion

        /// <summary>
        /// Applies the change to the load and then re-evaluates the generators and the state
        /// through OnPowerConsumptionChanged.
        /// </summary>
        public void RefreshCurrentPowerConsumption(ElectricSwitchComponent changedSwitch, float consumptionDelta,
            bool toAdd)
        {
            if (toAdd)
            {
                CurrentPowerConsumption += consumptionDelta;
            }
            else
            {
                CurrentPowerConsumption -= consumptionDelta;
            }

            OnPowerConsumptionChanged(CurrentPowerConsumption);
        }

        public PowerEcuManager(ElectricalControlUnitInteractive parentControlUnit)
        {
            ParentEcu = parentControlUnit;

            CurrentPowerConsumption = CurrentProducePower = MaxProducePower = 0;

            ConnectedGenerators = new List<ElectricGeneratorInteractive>();
            EnabledGenerators = new List<ElectricGeneratorInteractive>();
            DisabledGenerators = new List<ElectricGeneratorInteractive>();
        }

        #region Power Optimize

        /// <summary>
        /// A load of zero or less stops everything. A load at or above running output starts
        /// disabled generators in list order until output covers it. A smaller load stops enabled
        /// generators in list order while the rest would still strictly exceed the load. Example:
        /// load 50, running 210, enabled [30, 100, 80]: drop 30 (50 &lt; 180), drop 100 (50 &lt;
        /// 80), keep 80 (50 &lt; 0 fails). The lists are copied with ToArray because enabling or
        /// disabling changes them during the loop.
        /// </summary>
        public void OptimizeProducePower(float powerConsumption)
        {
            if (powerConsumption <= 0)
            {
                DisableAllGenerators();
            }
            else if (powerConsumption >= CurrentProducePower)
            {
                foreach (var disabledGenerator in DisabledGenerators.ToArray())
                {
                    EnableGenerator(disabledGenerator);
                    if (powerConsumption <= CurrentProducePower)
                        break;
                }
            }
            else
            {
                foreach (var enabledGenerator in EnabledGenerators.ToArray())
                {
                    var power = enabledGenerator.Power;
                    if (powerConsumption < CurrentProducePower - power)
                    {
                        DisableGenerator(enabledGenerator);
                    }
                    else
                        break;
                }
            }
        }

        public void DisableAllGenerators()
        {
            // Walks backwards because each step removes the item at that index, which leaves the
            // lower indices still valid.
            for (var index = EnabledGenerators.Count - 1; index >= 0; index--)
            {
                DisableGenerator(EnabledGenerators[index], index);
            }
        }

        private void EnableGenerator(ElectricGeneratorInteractive generator)
        {
            if (ConnectedGenerators.Contains(generator))
            {
                if (DisabledGenerators.Remove(generator))
                {
                    generator.StartGenerator();
                    ParentEcu.RefreshCurrentFuelConsumption(generator);
                    RefreshCurrentProducePower(generator);
                    EnabledGenerators.Add(generator);
                }
            }
        }

        private void DisableGenerator(ElectricGeneratorInteractive generator)
        {
            if (ConnectedGenerators.Contains(generator))
            {
                if (EnabledGenerators.Remove(generator))
                {
                    generator.StopGenerator();
                    ParentEcu.RefreshCurrentFuelConsumption(generator);
                    RefreshCurrentProducePower(generator);
                    DisabledGenerators.Add(generator);
                }
            }
        }

        /// <summary>
        /// Removes by position instead of by search. The index must be the generator's place in
        /// EnabledGenerators.
        /// </summary>
        private void DisableGenerator(ElectricGeneratorInteractive generator, int index)
        {
            if (ConnectedGenerators.Contains(generator))
            {
                generator.StopGenerator();
                ParentEcu.RefreshCurrentFuelConsumption(generator);
                RefreshCurrentProducePower(generator);
                DisabledGenerators.Add(generator);
                EnabledGenerators.RemoveAt(index);
            }
        }

        /// <summary>
        /// Compares against the capacity of all connected generators, not only those running.
        /// </summary>
        private bool ValidatePower(float powerConsumption)
        {
            return powerConsumption <= MaxProducePower;
        }

        #endregion

        /// <summary>
        /// A positive load within capacity rebalances the generators and sets Working, unless fuel
        /// is out. A load beyond capacity sets NotEnoughPower without touching the generators. Zero
        /// or less sets None and then stops every generator.
        /// </summary>
        private void OnPowerConsumptionChanged(float powerConsumption)
        {
            if (powerConsumption > 0)
            {
                if (ValidatePower(powerConsumption))
                {
                    OptimizeProducePower(powerConsumption);
                    if (ParentEcu.State != EcuState.NotEnoughFuel)
                    {
                        ParentEcu.ChangeStateTo(EcuState.Working);
                    }
                }
                else
                {
                    ParentEcu.ChangeStateTo(EcuState.NotEnoughPower);
                }
            }
            else
            {
                ParentEcu.ChangeStateTo(EcuState.None);
                OptimizeProducePower(powerConsumption);
            }
            Debug.Log("ECU STATE : " + ParentEcu.State);
        }
    }
}

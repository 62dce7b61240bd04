/*
 * Runs a placeable control unit that ties switches, generators and fuel tanks into one circuit and
 * reports their combined figures. Power bookkeeping goes to a PowerEcuManager and fuel bookkeeping
 * to a FuelEcuManager. Init creates both with a back-reference to this unit, and the read-only
 * properties just forward to them. Switches report on/off and load changes through events that
 * feed the power manager, and Update ticks the fuel manager every frame. All state changes go
 * through ChangeStateTo, which keeps MainSwitch, the mesh color and StateChanged listeners in
 * step. Init must run before Use, Update or any Add/Remove call, because those use the managers
 * and dictionaries it creates.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Assets.Scripts.Controllers;
using Assets.Scripts.Controllers.Characters.PlayerControllers;
using Assets.Scripts.Controllers.World.Technics;
using Assets.Scripts.Models.Interactive.Interfaces;
using Assets.Scripts.Models.Items;
using Assets.Scripts.Models.SaveModels.NewSaveSystem;
using Assets.Scripts.Models.SaveModels.NewSaveSystem.Electricity;
using Assets.Scripts.UI.GameUi.Electricity;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Assets.Scripts.Models.Interactive.Electricity.Base.ControlUnit
{
    /// <summary>
    /// None is the default value, so a unit that has never changed state starts as None. Working is
    /// the only state that lets consumers turn on.
    /// </summary>
    public enum EcuState { None, NotEnoughFuel, NotEnoughPower, Working }

    public class ElectricalControlUnitInteractive : ElectricitySystemPart, IBaseInteractive, ILongTapInteractive
    {
        public string Id;
        /// <summary>
        /// Keyed by each switch's LineId, which AddSwitch rewrites to the form
        /// "&lt;Id&gt;_&lt;n&gt;" when it does not already contain this unit's Id.
        /// </summary>
        public Dictionary<string, ElectricSwitchComponent> ConnectedSwitches;

        /// <summary>
        /// Raised by ChangeStateTo only when the state really changes, and it carries the new
        /// state.
        /// </summary>
        public Action<EcuState> StateChanged;

        /// <summary>
        /// Set true on entering Working and false on entering NotEnoughPower. PowerEcuManager reads
        /// it to decide whether new generator output may switch the unit to Working by itself.
        /// </summary>
        public bool MainSwitch;

        #region Properties

        public EcuState State { get; private set; }

        public float MaxProducePower
        {
            get { return _powerEcuManager.MaxProducePower; }
        }

        public float CurrentProducePower
        {
            get { return _powerEcuManager.CurrentProducePower; }
        }

        public float CurrentPowerConsumption
        {
            get { return _powerEcuManager.CurrentPowerConsumption; }
        }

        public float MaxPowerConsumption
        {
            get { return _powerEcuManager.MaxPowerConsumption; }
        }

        public float MaxFuel
        {
            get { return _fuelEcuManager.MaxFuel; }
        }

        public float CurrentFuel
        {
            get { return _fuelEcuManager.CurrentFuel; }
        }

        public float MaxFuelConsumption
        {
            get { return _fuelEcuManager.MaxFuelConsumption; }
        }

        public float CurrentFuelConsumptionPerHour
        {
            get { return _fuelEcuManager.CurrentFuelConsumptionPerHour; }
        }

        public float CurrentFuelConsumptionPerSec
        {
            get { return _fuelEcuManager.CurrentFuelConsumptionPerSec; }
        }

        #endregion

        public ItemBase Item;

        #region SaveLoad

        /// <summary>
        /// Saves only the Id, the state as an int and the current consumption. Switch, generator
        /// and tank links are restored by those parts through their own save models.
        /// </summary>
        public override BaseSceneSaveModel GetModel()
        {
            return new ElectricalControlUnitSaveModel()
            {
                Id = Id,
                State = (int) State,
                CurrentPowerConsumption = CurrentPowerConsumption
            };
        }

        /// <summary>
        /// Models of any other type are ignored. The unit is re-registered under the saved Id,
        /// which replaces the Id that Init generated.
        /// </summary>
        public override void SetModel(BaseSceneSaveModel saveModel)
        {
            if (saveModel is ElectricalControlUnitSaveModel model)
            {
                // Drops the entry under the Id from Init first, so that the unit is not listed
                // under two keys.
                if (_electricityManager.ControlUnits.ContainsKey(Id))
                {
                    _electricityManager.ControlUnits.Remove(Id);
                }

                Id = model.Id;
                // Dictionary.Add throws if another unit is already registered under the saved Id.
                _electricityManager.ControlUnits.Add(Id, this);

                // The saved state is applied through ChangeStateTo, so MainSwitch, the color and
                // StateChanged are brought in line with it.
                ChangeStateTo((EcuState) model.State);
            }
        }

        #endregion

        #region Fields

        public MeshRenderer EcuMeshRenderer;

        private GameManager _gameManager;
        private ElectricityManager _electricityManager;

        private PowerEcuManager _powerEcuManager;
        private FuelEcuManager _fuelEcuManager;

        private StringBuilder _stringBuilder;

        private bool _isInitialized = false;

        #endregion

        public override void Init(GameManager gameManager, ItemBase item)
        {
            _gameManager = gameManager;
            Item = item;
            _electricityManager = gameManager.LevelManager.ElectricityManager;

            ConnectedSwitches = new Dictionary<string, ElectricSwitchComponent>();

            _powerEcuManager = new PowerEcuManager(this);
            _fuelEcuManager = new FuelEcuManager(this);

            MainGameObject = gameObject;

            // The manager hands out the Id. It is registered at once so that other parts can look
            // this unit up with GetEcuById.
            Id = _electricityManager.GetIdForEcu();
            _electricityManager.ControlUnits.Add(Id, this);

            // State is still None at this point, so a new unit shows gray.
            SwitchButtonColor(State);

            _isInitialized = true;
        }

        #region Interactive

        public GameObject MainGameObject { get; set; }
        public int GlobalId { get; set; }
        public bool OneTimeUse { get; set; }

        /// <summary>
        /// Toggles the unit by its state. From either shortage state it switches on and starts
        /// enough generators for the present load. From Working it switches off and stops every
        /// generator. In None nothing changes. It always returns true.
        /// </summary>
        public bool Use(PlayerViewController pvc = null)
        {
            switch (State)
            {
                case EcuState.NotEnoughFuel:
                case EcuState.NotEnoughPower:
                    MainSwitch = true;
                    _powerEcuManager.OptimizeProducePower(CurrentPowerConsumption);
                    ChangeStateTo(EcuState.Working);
                    break;

                case EcuState.Working:
                    MainSwitch = false;
                    // The state changes before the generators stop. ChangeStateTo has already
                    // cleared MainSwitch, so the NotEnoughPower-to-Working check in
                    // RefreshCurrentProducePower does not fire while each generator is stopped.
                    ChangeStateTo(EcuState.NotEnoughPower);
                    _powerEcuManager.DisableAllGenerators();
                    break;
            }

            return true;
        }

        public void ByLongTapUse()
        {
            var view =
                _gameManager.DisplayManager.ShowDialogView("ECUDialogView") as ElectricalControlUnitDialogView;
            if (view != null)
            {
                view.SetDataContext(this, _electricityManager);
            }
        }

        #endregion

        /// <summary>
        /// Fuel is drawn only after Init has created the fuel manager.
        /// </summary>
        private void Update()
        {
            if (!_isInitialized)
            {
                return;
            }

            _fuelEcuManager.ManualUpdate();
        }

        /// <summary>
        /// Adopts a switch: it subscribes to its events, gives it a LineId scoped to this unit and
        /// registers it both here and in the global switch table.
        /// </summary>
        public void AddSwitch(ElectricSwitchComponent newSwitch)
        {
            newSwitch.ParentEcu = this;
            newSwitch.OnSwitchStateChanged += OnSwitchStateChanged;
            newSwitch.OnLineConsumptionChanged += OnLineConsumptionChanged;

            // A switch whose LineId still contains "Switch" loses its global entry under that old
            // key, because the key is about to be replaced.
            if (newSwitch.LineId.Contains("Switch") && _electricityManager.Switches.ContainsKey(newSwitch.LineId))
            {
                _electricityManager.Switches.Remove(newSwitch.LineId);
            }

            // Example: with Id "E1" and switches "E1_0" and "E1_1" already connected, the switch
            // becomes "E1_2". A LineId that already contains the Id is kept as it is.
            if (!newSwitch.LineId.Contains(Id))
            {
                newSwitch.LineId = Id + "_" + GetSwitchIdForCurrentEcu();
            }

            // Dictionary.Add throws if a switch with the same LineId is already connected.
            ConnectedSwitches.Add(newSwitch.LineId, newSwitch);


            if (!_electricityManager.Switches.ContainsKey(newSwitch.LineId))
            {
                _electricityManager.Switches.Add(newSwitch.LineId, newSwitch);
            }
        }

        /// <summary>
        /// Unsubscribes first, so that the switch no longer changes this unit's consumption, then
        /// removes it from both tables by its current LineId.
        /// </summary>
        public void RemoveSwitch(ElectricSwitchComponent removableSwitch)
        {
            removableSwitch.OnSwitchStateChanged -= OnSwitchStateChanged;
            removableSwitch.OnLineConsumptionChanged -= OnLineConsumptionChanged;

            if (ConnectedSwitches.ContainsKey(removableSwitch.LineId))
            {
                ConnectedSwitches.Remove(removableSwitch.LineId);
            }

            if (_electricityManager.Switches.ContainsKey(removableSwitch.LineId))
            {
                _electricityManager.Switches.Remove(removableSwitch.LineId);
            }
        }

        private int _switchIdCounter = 0;

        /// <summary>
        /// Scans upward from the last used number until "&lt;Id&gt;_&lt;n&gt;" is free, and returns
        /// n alone. The counter is not advanced after a free number is found, so repeated calls
        /// return the same n until a switch is added under that key.
        /// </summary>
        public string GetSwitchIdForCurrentEcu()
        {
            while (ConnectedSwitches.ContainsKey(Id + "_" + _switchIdCounter))
            {
                _switchIdCounter++;
            }

            return _switchIdCounter.ToString();
        }

        #region Generator

        public void AddGenerator(ElectricGeneratorInteractive newGenerator)
        {
            _powerEcuManager.AddGenerator(newGenerator);
        }

        public void RemoveGenerator(ElectricGeneratorInteractive removableGenerator)
        {
            _powerEcuManager.RemoveGenerator(removableGenerator);
        }

        #endregion

        #region FuelTank

        public void AddFuelTank(FuelTankInteractive newFuelTank)
        {
            _fuelEcuManager.AddFuelTank(newFuelTank);
        }

        public void RemoveFuelTank(FuelTankInteractive removableFuelTank)
        {
            _fuelEcuManager.RemoveFuelTank(removableFuelTank);
        }

        #endregion

        public void RefreshMaxFuelConsumtion(ElectricGeneratorInteractive generator, bool toAdd)
        {
            _fuelEcuManager.RefreshMaxFuelConsumtion(generator, toAdd);
        }

        public void RefreshCurrentFuelConsumption(ElectricGeneratorInteractive generator)
        {
            _fuelEcuManager.RefreshCurrentFuelConsumption(generator);
        }

        /// <summary>
        /// Calls that repeat the current state do nothing at all: no color change and no event.
        /// </summary>
        public void ChangeStateTo(EcuState newState)
        {
            if (State != newState)
            {
                Debug.Log(newState);
                State = newState;

                if (newState == EcuState.NotEnoughPower)
                {
                    MainSwitch = false;
                }

                if (newState == EcuState.Working)
                {
                    MainSwitch = true;
                }

                SwitchButtonColor(State);

                StateChanged?.Invoke(State);
            }
        }

        /// <summary>
        /// Passes the switch's whole load with its new on/off flag as toAdd, so switching on adds
        /// the load and switching off subtracts it.
        /// </summary>
        private void OnSwitchStateChanged(ElectricSwitchComponent changedSwitch)
        {
            _powerEcuManager.RefreshCurrentPowerConsumption(changedSwitch, changedSwitch.CurrentPowerConsumption,
                changedSwitch.State);
        }

        private void OnLineConsumptionChanged(ElectricSwitchComponent changedSwitch, float powerConsumptionDelta,
            bool toAdd)
        {
            // A switch that is off contributes no load, so changes on its line are not counted
            // until it is switched on.
            if (!changedSwitch.State)
            {
                return;
            }

            _powerEcuManager.RefreshCurrentPowerConsumption(changedSwitch, powerConsumptionDelta, toAdd);
        }

        /// <summary>
        /// Gray for None, yellow for NotEnoughFuel, red for NotEnoughPower and green for Working.
        /// </summary>
        private void SwitchButtonColor(EcuState state)
        {
            switch (state)
            {
                case EcuState.None:
                    EcuMeshRenderer.material.color = Color.gray;
                    break;
                case EcuState.NotEnoughFuel:
                    EcuMeshRenderer.material.color = Color.yellow;
                    break;
                case EcuState.NotEnoughPower:
                    EcuMeshRenderer.material.color = Color.red;
                    break;
                case EcuState.Working:
                    EcuMeshRenderer.material.color = Color.green;
                    break;
            }
        }

        /// <summary>
        /// Guarded because Init may not have run and SetModel may have moved the registration to a
        /// different Id.
        /// </summary>
        private void OnDestroy()
        {
            if (_isInitialized && _electricityManager.ControlUnits.ContainsKey(Id))
            {
                _electricityManager.ControlUnits.Remove(Id);
            }
        }
    }
}

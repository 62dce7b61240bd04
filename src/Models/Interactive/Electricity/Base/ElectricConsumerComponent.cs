/*
 * Runs a powered device that hangs off one switch and turns on or off with it. It registers itself
 * with the ElectricityManager on Init and attaches to a switch through OnChangeSwitch. The switch
 * pushes on/off through OnParentSwitchStateChanged. Update also polls the switch's control unit
 * every frame: it turns the device off when that unit lacks fuel or power, and back on once it is
 * Working. Every real change of State is passed on through OnStateChanged.
 */
using Assets.Scripts.Controllers;
using Assets.Scripts.Controllers.World.Technics;
using Assets.Scripts.Models.Interactive.Electricity.Base.ControlUnit;
using Assets.Scripts.Models.Items;
using Assets.Scripts.Models.SaveModels.NewSaveSystem;
using Assets.Scripts.Models.SaveModels.NewSaveSystem.Electricity;
using System;
using UnityEngine;

namespace Assets.Scripts.Models.Interactive.Electricity.Base
{
    public class ElectricConsumerComponent : ElectricitySystemPart
    {

        public ElectricSwitchComponent ParentSwitch;

        private bool _state;

        /// <summary>
        /// Listeners are called only when the value actually changes.
        /// </summary>
        public bool State
        {
            get { return _state; }
            set
            {
                if (value != _state)
                {
                    _state = value;

                    OnStateChanged?.Invoke(_state);
                }
            }
        }

        public Action<bool> OnStateChanged;

        private bool _isInitialized = false;
        private GameManager _gameManager;
        private ItemBase _item;

        public override BaseSceneSaveModel GetModel()
        {
            // "none" marks a consumer with no switch, and SetModel checks for the same value.
            return new ElectricConsumerSaveModel
            {
                SwitchId = ParentSwitch != null ? ParentSwitch.LineId : "none"
            };
        }

        /// <summary>
        /// The current switch is always detached. A saved switch Id that the manager cannot resolve
        /// leaves the consumer unattached. A model of another type makes the cast throw.
        /// </summary>
        public override void SetModel(BaseSceneSaveModel saveModel)
        {
            if (ParentSwitch != null)
            {
                ParentSwitch.RemoveConsumer(this);
            }

            ParentSwitch = null;
            var model = (ElectricConsumerSaveModel) saveModel;

            if (model.SwitchId != "none")
            {
                var parentSwitch = ElectricityManager.GetSwitchById(model.SwitchId);
                if (parentSwitch != null)
                {
                    OnChangeSwitch(parentSwitch);
                }
            }
        }

        public float Consumption;

        public override void Init(GameManager gameManager, ItemBase item)
        {
            _gameManager = gameManager;
            ElectricityManager = gameManager.LevelManager.ElectricityManager;
            _item = item;
            Consumption = _item.PowerConsumption;
            ElectricityManager.Consumers.Add(this);
            _isInitialized = true;
        }

        /// <summary>
        /// Does nothing before Init or without a switch and unit. When the switch is off, the state
        /// is left to OnParentSwitchStateChanged.
        /// </summary>
        private void Update()
        {
            if (!_isInitialized || ParentSwitch == null || ParentSwitch.ParentEcu == null)
            {
                return;
            }

            if (_state)
            {
                if (ParentSwitch.State)
                {
                    if (ParentSwitch.ParentEcu.State == EcuState.NotEnoughFuel ||
                        ParentSwitch.ParentEcu.State == EcuState.NotEnoughPower)
                    {
                        State = false;
                    }
                }
            }
            else
            {
                if (ParentSwitch.State && ParentSwitch.ParentEcu.State == EcuState.Working)
                {
                    State = true;
                }
            }
        }


        public ElectricityManager ElectricityManager { get; private set; }

        public void OnParentSwitchStateChanged(ElectricSwitchComponent parentSwitch)
        {
            State = parentSwitch.State;
        }

        public void OnLineIdChanged(string newLineId)
        {
        }

        /// <summary>
        /// Reattaching to the same switch does nothing. newSwitch must not be null, because
        /// AddConsumer is called on it.
        /// </summary>
        public void OnChangeSwitch(ElectricSwitchComponent newSwitch)
        {
            if (ParentSwitch != newSwitch)
            {
                if (ParentSwitch != null)
                {
                    ParentSwitch.RemoveConsumer(this);
                }

                ParentSwitch = newSwitch;
                ParentSwitch.AddConsumer(this);
            }
        }

        /// <summary>
        /// The null-conditional covers a consumer destroyed before Init set the manager.
        /// </summary>
        private void OnDestroy()
        {
            if (ParentSwitch != null)
            {
                ParentSwitch.RemoveConsumer(this);
            }

            ElectricityManager?.Consumers.Remove(this);
        }
    }
}

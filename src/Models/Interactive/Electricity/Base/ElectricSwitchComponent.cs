/*
 * Manages a line of electric consumers that the player toggles. Init registers it in the
 * electricity manager's Switches under the lowest unused "Switch" + number key, and Use flips
 * State. A real change of State fires OnSwitchStateChanged and then tells every consumer.
 * AddConsumer and RemoveConsumer report each consumer's consumption through
 * OnLineConsumptionChanged, and the line's total is the sum over its consumers. Setting LineId
 * passes the new id to all consumers. SetModel must run after Init, since it removes the key that
 * Init registered and uses the manager that Init stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Controllers;
using Assets.Scripts.Controllers.Characters.PlayerControllers;
using Assets.Scripts.Controllers.World.Technics;
using Assets.Scripts.Models.Interactive.Electricity.Base.ControlUnit;
using Assets.Scripts.Models.Interactive.Interfaces;
using Assets.Scripts.Models.Items;
using Assets.Scripts.Models.SaveModels.NewSaveSystem;
using Assets.Scripts.Models.SaveModels.NewSaveSystem.Electricity;
using UnityEngine;

namespace Assets.Scripts.Models.Interactive.Electricity.Base
{
    /// <summary>
    /// A line of consumers that the player switches on and off. Until a unit claims it, it is
    /// registered under a provisional LineId containing "Switch".
    /// </summary>
    public class ElectricSwitchComponent : ElectricitySystemPart, IBaseInteractive
    {
        /// <summary>
        /// Null while no unit holds the switch; GetModel then saves "none" as the unit id.
        /// </summary>
        public ElectricalControlUnitInteractive ParentEcu;

        public Action<ElectricSwitchComponent> OnSwitchStateChanged;
        /// <summary>
        /// Gets the switch, the consumer's Consumption, and true when the consumer was added or
        /// false when it was removed.
        /// </summary>
        public Action<ElectricSwitchComponent, float, bool> OnLineConsumptionChanged;

        public GameObject MainGameObject { get; set; }
        public int GlobalId { get; set; }

        private readonly List<ElectricConsumerComponent> _consumers = new List<ElectricConsumerComponent>();
        private ElectricityManager _electricityManager;

        private string _lineId;

        public string LineId
        {
            get { return _lineId; }
            set
            {
                _lineId = value;
                foreach (var consumer in _consumers)
                {
                    consumer.OnLineIdChanged(_lineId);
                }
            }
        }

        private bool _state;

        public bool State
        {
            get { return _state; }
            set
            {
                if (value != _state)
                {
                    _state = value;
                    OnSwitchStateChanged?.Invoke(this);
                    // Loops over a copy, because a consumer that adds or removes itself in its
                    // handler would make a foreach over the live list throw.
                    foreach (var consumer in _consumers.ToArray())
                    {
                        consumer.OnParentSwitchStateChanged(this);
                    }
                }
            }
        }

        public float CurrentPowerConsumption
        {
            // Recomputed on every read, so a change in a consumer's Consumption shows at once; a
            // line with no consumers gives 0.
            get { return _consumers.Sum(consumer => consumer.Consumption); }
        }

        public override void Init(GameManager gameManager, ItemBase item)
        {
            MainGameObject = gameObject;
            _electricityManager = gameManager.LevelManager.ElectricityManager;

            // Probes Switch0, Switch1 and so on, and takes the first free key; with Switch0 and
            // Switch2 taken, the switch gets Switch1.
            var switchNumber = 0;
            while (_electricityManager.Switches.ContainsKey("Switch" + switchNumber))
            {
                switchNumber++;
            }
            LineId = "Switch" + switchNumber;
            _electricityManager.Switches.Add(LineId, this);
        }

        public bool Use(PlayerViewController pvc = null)
        {
            State = !State;
            return true;
        }

        public void AddConsumer(ElectricConsumerComponent consumer)
        {
            _consumers.Add(consumer);
            OnLineConsumptionChanged?.Invoke(this, consumer.Consumption, true);
        }

        /// <summary>
        /// Listeners are told while the consumer is still counted in CurrentPowerConsumption.
        /// </summary>
        public void RemoveConsumer(ElectricConsumerComponent consumer)
        {
            OnLineConsumptionChanged?.Invoke(this, consumer.Consumption, false);
            _consumers.Remove(consumer);
        }

        public override BaseSceneSaveModel GetModel()
        {
            return new ElectricSwitchSaveModel
            {
                LineId = LineId,
                State = State,
                EcuId = ParentEcu != null ? ParentEcu.Id : "none"
            };
        }

        /// <summary>
        /// Drops the provisional registration of Init and takes the saved LineId, attached to the
        /// saved unit when it is found.
        /// </summary>
        public override void SetModel(BaseSceneSaveModel saveModel)
        {
            var model = (ElectricSwitchSaveModel) saveModel;
            // The provisional key is removed by the old LineId before LineId is replaced, so the
            // key must still match what Init added.
            _electricityManager.Switches.Remove(LineId);
            LineId = model.LineId;

            var parentEcu = _electricityManager.GetEcuById(model.EcuId);
            if (parentEcu != null)
            {
                parentEcu.AddSwitch(this);
            }
            else
            {
                // Without a found unit, the switch registers itself under its saved LineId, and
                // the indexer overwrites any entry already there.
                _electricityManager.Switches[LineId] = this;
            }
            // State is restored last, so the consumers are told under the saved LineId; if the
            // saved state equals the current one, nothing fires.
            State = model.State;
        }
    }
}

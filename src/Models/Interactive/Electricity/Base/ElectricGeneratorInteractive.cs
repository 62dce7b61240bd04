/*
 * Runs a fuel-burning generator that belongs to at most one control unit. Init copies its Power
 * and FuelConsumption from the item and registers it with the ElectricityManager. After that it
 * joins a control unit through OnEcuChanged or SetModel, and that unit's power manager starts and
 * stops it. Start and stop flip IsWorking and switch the smoke and sound. The control unit's
 * bookkeeping relies on IsWorking already holding the new value when it updates its totals.
 */
using System.Collections.Generic;
using Assets.Scripts.Controllers;
using Assets.Scripts.Controllers.Characters.PlayerControllers;
using Assets.Scripts.Controllers.World.Technics;
using Assets.Scripts.Models.Interactive.Electricity.Base.ControlUnit;
using Assets.Scripts.Models.Interactive.Interfaces;
using Assets.Scripts.Models.Items;
using Assets.Scripts.Models.SaveModels.NewSaveSystem;
using Assets.Scripts.Models.SaveModels.NewSaveSystem.Electricity;
using Assets.Scripts.UI.GameUi.Electricity;
using UnityEngine;

namespace Assets.Scripts.Models.Interactive.Electricity.Base
{
    public class ElectricGeneratorInteractive : ElectricitySystemPart, IBaseInteractive
    {
        public ParticleSystem SmokeParticles;

        public ItemBase Item { get; private set; }

        public ElectricalControlUnitInteractive ParentEcu;

        /// <summary>
        /// Read by the power and fuel managers after each start or stop to decide whether to add or
        /// subtract this generator's figures.
        /// </summary>
        public bool IsWorking = false;

        public float Power = 0;
        public float FuelConsumption = 0;

        private GameManager _gameManager;
        private ElectricityManager _electricityManager;

        public GameObject MainGameObject { get; set; }

        public int GlobalId { get; set; }

        public override BaseSceneSaveModel GetModel()
        {
            // "none" marks a generator not attached to any unit.
            return new ElectricGeneratorSaveModel {EcuId = ParentEcu != null ? ParentEcu.Id : "none"};
        }


        /// <summary>
        /// Uses the manager set in Init, so Init must run first. An Id that no unit matches leaves
        /// ParentEcu null.
        /// </summary>
        public override void SetModel(BaseSceneSaveModel saveModel)
        {
            var model = (ElectricGeneratorSaveModel) saveModel;
            if (model.EcuId == "none")
            {
                ParentEcu = null;
            }
            else
            {
                ParentEcu = _electricityManager.GetEcuById(model.EcuId);
                if (ParentEcu != null)
                {
                    ParentEcu.AddGenerator(this);
                }
            }
        }

        public override void Init(GameManager gameManager, ItemBase item)
        {
            _gameManager = gameManager;
            MainGameObject = gameObject;
            _electricityManager = _gameManager.LevelManager.ElectricityManager;
            Item = item;
            Power = Item.Power;
            FuelConsumption = Item.FuelConsumption;
            _electricityManager.Generators.Add(this);
        }

        public bool Use(PlayerViewController pvc = null)
        {
            // Opens the generator dialog; the result is true whether or not it opened.
            var window = _gameManager.DisplayManager.ShowDialogView("GeneratorDialogView") as GeneratorDialogView;
            if (window != null)
                window.SetDataContext(this, _electricityManager);

            return true;
        }

        public void StopGenerator()
        {
            // The guard makes repeated stops harmless, with no second sound or particle change.
            if (IsWorking)
            {
                IsWorking = false;
                SmokeParticles.Stop();
                SmokeParticles.gameObject.SetActive(false);
                _gameManager.SoundManager.PlayGameFx("stop_generator");
            }
        }

        public void StartGenerator()
        {
            // The guard makes repeated starts harmless in the same way.
            if (!IsWorking)
            {
                IsWorking = true;
                SmokeParticles.gameObject.SetActive(true);
                SmokeParticles.Play();
                _gameManager.SoundManager.PlayGameFx("start_generator");
            }
        }

        /// <summary>
        /// Leaves the old unit first, so its totals drop this generator. newEcu must not be null,
        /// because AddGenerator is called on it.
        /// </summary>
        public void OnEcuChanged(ElectricalControlUnitInteractive newEcu)
        {
            if (ParentEcu != null)
            {
                ParentEcu.RemoveGenerator(this);
            }

            ParentEcu = newEcu;

            ParentEcu.AddGenerator(this);
        }

        /// <summary>
        /// Detaches from the unit, which stops it if running, and then unregisters. The
        /// null-conditional covers a generator destroyed before Init.
        /// </summary>
        private void OnDestroy()
        {
            if (ParentEcu != null)
            {
                ParentEcu.RemoveGenerator(this);
            }

            _electricityManager?.Generators.Remove(this);
        }
    }
}

/*
 * Keeps units and switches in dictionaries keyed by Id, and consumers and generators in lists.
 * Loaded parts are queued through AddObjectToInit. The next Update sorts the queue, clears it, and
 * runs each part's init steps with the stored GameManager, so Initialize must be called first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Models.Interactive.Electricity.Base;
using Assets.Scripts.Models.Interactive.Electricity.Base.ControlUnit;
using Assets.Scripts.Utility;
using UnityEngine;

namespace Assets.Scripts.Controllers.World.Technics
{
    /// <summary>
    /// Registry of the level's electric parts. Parts loaded from a save are initialized on the next
    /// frame: units first, then switches, then the rest, so each one finds what it links to by Id.
    /// </summary>
    public class ElectricityManager : MonoBehaviour
    {
        public Dictionary<string, ElectricalControlUnitInteractive> ControlUnits = new Dictionary<string, ElectricalControlUnitInteractive>();
        public Dictionary<string, ElectricSwitchComponent>          Switches = new Dictionary<string, ElectricSwitchComponent>();
        public List<ElectricConsumerComponent>                      Consumers = new List<ElectricConsumerComponent>();
        public List<ElectricGeneratorInteractive>                   Generators = new List<ElectricGeneratorInteractive>();

        private GameManager                                         _gameManager;
        /// <summary>
        /// AddObjectToInit fills this queue between frames and Update empties it. Parts added
        /// during the init loop go into the already cleared list and wait for the next frame.
        /// </summary>
        private readonly List<ElectriciPartInitStruct>              _objectsToInit = new List<ElectriciPartInitStruct>();

        public void Initialize(GameManager gameManager)
        {
            _gameManager = gameManager;
        }

        /// <summary>
        /// Unit Ids never contain "Switch", which marks a switch not yet attached to a unit.
        /// </summary>
        public string GetIdForEcu()
        {
            string id;
            do
            {
                // The "N" format gives 32 hex digits without dashes; the loop retries only when
                // the Id clashes with a registered unit.
                id = Guid.NewGuid().ToString("N");
            } while (ControlUnits.ContainsKey(id));
            return id;
        }

        public ElectricalControlUnitInteractive GetEcuById(string id)
        {
            ElectricalControlUnitInteractive ecu;
            // An unknown id returns null instead of throwing; a null id makes TryGetValue throw.
            return ControlUnits.TryGetValue(id, out ecu) ? ecu : null;
        }

        public ElectricSwitchComponent GetSwitchById(string id)
        {
            ElectricSwitchComponent electricSwitch;
            return Switches.TryGetValue(id, out electricSwitch) ? electricSwitch : null;
        }

        public void AddObjectToInit(ElectriciPartInitStruct initStruct)
        {
            _objectsToInit.Add(initStruct);
        }

        private void Update()
        {
            if (_objectsToInit.Count == 0)
            {
                return;
            }

            // OrderBy is a stable sort. Units rank 0, switches 1 and all other parts 2, and parts
            // of the same rank keep their queue order. ToList copies the sorted parts before the
            // queue is cleared.
            var initOrder = _objectsToInit.OrderBy(part => part.ElectricitySystemPartGo is ElectricalControlUnitInteractive ? 0 : part.ElectricitySystemPartGo is ElectricSwitchComponent ? 1 : 2).ToList();
            _objectsToInit.Clear();
            foreach (var initStruct in initOrder)
            {
                var part = initStruct.ElectricitySystemPartGo;
                // Each part follows the same order: type from the item, then Init, then the saved
                // model, then Initialize on its GameObject with the GameManager.
                part.SetPartTypeByItem(initStruct.Item);
                part.Init(_gameManager, initStruct.Item);
                part.SetModel(initStruct.SaveModel);
                part.gameObject.Initialize(_gameManager);
            }
        }
    }
}

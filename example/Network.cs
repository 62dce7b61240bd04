using System.Collections.Generic;
using Assets.Scripts.Models.Interactive.Electricity.Base;
using Assets.Scripts.Models.Interactive.Electricity.Base.ControlUnit;
using Assets.Scripts.Models.MapConstructions;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// The player's part in the electricity job: a unit, a switch, a generator, a fuel tank and a
    /// lamp placed as add-ons on a wall and attached to each other; the switch is still off.
    /// </summary>
    public class Network
    {
        public Level                                Level;
        public ConstructionObject                   Wall;
        public ElectricalControlUnitInteractive     Ecu;
        public ElectricSwitchComponent              Switch;
        public ElectricGeneratorInteractive         Generator;
        public FuelTankInteractive                  FuelTank;
        public ElectricConsumerComponent            Lamp;

        public static Network Build(Level level)
        {
            var network = new Network { Level = level, Wall = level.BuildWall(new Vector3(-40f, 0f, 0f)) };
            network.Ecu = level.PlaceAddOn<ElectricalControlUnitInteractive>(network.Wall, 0, "electric_control_unit", new Vector3(-41f, 2f, 0f));
            network.Switch = level.PlaceAddOn<ElectricSwitchComponent>(network.Wall, 0, "electric_switch", new Vector3(-40.5f, 2f, 0f));
            network.Generator = level.PlaceAddOn<ElectricGeneratorInteractive>(network.Wall, 0, "fuel_generator", new Vector3(-39f, 1f, 0f));
            network.FuelTank = level.PlaceAddOn<FuelTankInteractive>(network.Wall, 0, "fuel_tank", new Vector3(-38f, 1f, 0f));
            network.Lamp = level.PlaceAddOn<ElectricConsumerComponent>(network.Wall, 1, "electric_lamp", new Vector3(-40f, 2.5f, 0f));
            return network;
        }

        public void Attach()
        {
            Ecu.AddSwitch(Switch);
            Generator.OnEcuChanged(Ecu);
            FuelTank.OnEcuChanged(Ecu);
            Lamp.OnChangeSwitch(Switch);
        }

        /// <summary>
        /// A second lamp on a second switch of the unit, switched on.
        /// </summary>
        public ElectricConsumerComponent AddLine()
        {
            var lineSwitch = Level.PlaceAddOn<ElectricSwitchComponent>(Wall, 1, "electric_switch", new Vector3(-40f, 1f, 0f));
            var lamp = Level.PlaceAddOn<ElectricConsumerComponent>(Wall, 1, "electric_lamp", new Vector3(-39f, 2.5f, 0f));
            Ecu.AddSwitch(lineSwitch);
            lamp.OnChangeSwitch(lineSwitch);
            lineSwitch.Use();
            Level.Frames(Level.FrameTime);
            return lamp;
        }

        /// <summary>
        /// The wall and its add-ons saved and loaded into a freshly started level; the electric
        /// parts are initialized on that level's next frame.
        /// </summary>
        public Level SaveAndLoadIntoNewLevel()
        {
            var saveText = Wall.GetSerializedObject().GetSerializedJson().ToString();
            var level = Program.StartLevel();
            level.ConstructionManager.LoadConstructions(new List<ConstructionObjectSaveModel> { new ConstructionObjectSaveModel(new JSONObject(saveText)) });
            return level;
        }
    }
}

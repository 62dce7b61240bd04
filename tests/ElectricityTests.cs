/*
 * Tests the electric network that Network.Build puts on a fresh level: a control unit, a switch
 * line with a lamp, a fuel generator with its tank, and a wall for extra add-ons. Attach registers
 * the unit and renames the switch to the unit's line id. AttachedNetwork provides that attached
 * state for most tests. Use calls on switches and the unit toggle power, Level.Frames drives fuel
 * use and state updates, and SaveAndLoadIntoNewLevel checks that the network relinks by id.
 */
using System.Linq;
using Assets.Scripts.Models.FactoryManager;
using Assets.Scripts.Models.Interactive.Electricity.Base;
using Assets.Scripts.Models.Interactive.Electricity.Base.ControlUnit;
using Assets.Scripts.Models.MapConstructions;
using Example;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class ElectricityTests
    {
        private static Network AttachedNetwork()
        {
            var network = Network.Build(Program.StartLevel());
            network.Attach();
            return network;
        }

        [Fact]
        public void SwitchedOnLineRunsTheGeneratorAndTheDialogsShowTheFigures()
        {
            var network = Network.Build(Program.StartLevel());
            var ecu = network.Ecu;
            // Before Attach the switch is found by its scene id Switch0; afterwards it is found
            // only by ecu.Id + "_0", and no key still contains "Switch".
            Assert.Same(network.Switch, network.Level.ElectricityManager.GetSwitchById("Switch0"));
            network.Attach();
            Assert.Same(ecu, network.Level.ElectricityManager.ControlUnits[ecu.Id]);
            Assert.Equal(ecu.Id + "_0", network.Switch.LineId);
            Assert.Same(network.Switch, network.Level.ElectricityManager.GetSwitchById(ecu.Id + "_0"));
            Assert.DoesNotContain(network.Level.ElectricityManager.Switches.Keys, id => id.Contains("Switch"));

            // One use turns the line on: the generator yields 20 and the lamp line draws 15, so
            // the unit is Working.
            network.Switch.Use();
            Assert.Equal(EcuState.Working, ecu.State);
            Assert.True(network.Generator.IsWorking);
            Assert.True(network.Lamp.State);
            Assert.Equal(20f, ecu.CurrentProducePower);
            Assert.Equal(15f, ecu.CurrentPowerConsumption);
            network.Level.Frames(1.5f);
            Assert.Equal(2, network.FuelTank.CurrentFuelCellsAmount);

            // AddLine adds a second line that is already on; its load goes over the 20 produced,
            // so the unit reports NotEnoughPower and both lamps stay dark until that line's switch
            // turns it off.
            var lamp = network.AddLine();
            Assert.Equal(EcuState.NotEnoughPower, ecu.State);
            Assert.False(network.Lamp.State);
            Assert.False(lamp.State);
            lamp.ParentSwitch.Use();
            network.Level.Frames(Level.FrameTime);
            Assert.Equal(EcuState.Working, ecu.State);
            Assert.True(network.Lamp.State);

            // Using the unit toggles it: the first use stops the generator and drops the lamp, and
            // the second restores Working.
            ecu.Use();
            network.Level.Frames(Level.FrameTime);
            Assert.Equal(EcuState.NotEnoughPower, ecu.State);
            Assert.False(network.Generator.IsWorking);
            Assert.False(network.Lamp.State);
            ecu.Use();
            network.Level.Frames(Level.FrameTime);
            Assert.Equal(EcuState.Working, ecu.State);
            Assert.True(network.Lamp.State);

            // A long tap opens the unit's dialog; using the generator opens its own dialog, which
            // names the unit it belongs to.
            ecu.ByLongTapUse();
            network.Level.Frames(Level.FrameTime);
            Assert.Contains("State: Working", network.Level.DialogText("ECUDialogView"));
            Assert.Contains("Power: 20/20", network.Level.DialogText("ECUDialogView"));
            network.Generator.Use();
            Assert.Contains("Unit: " + ecu.Id, network.Level.DialogText("GeneratorDialogView"));
        }

        [Fact]
        public void UnitStartsGeneratorsToMatchTheLoadAndStopsThemAgain()
        {
            var network = AttachedNetwork();
            var secondGenerator = network.Level.PlaceAddOn<ElectricGeneratorInteractive>(network.Wall, 1, "fuel_generator", new Vector3(-42f, 1f, 0f));
            // The second generator joins the unit through OnEcuChanged, and with one 15 line on,
            // only one of the two runs.
            secondGenerator.OnEcuChanged(network.Ecu);
            network.Switch.Use();
            Assert.Equal(1, new[] { network.Generator, secondGenerator }.Count(generator => generator.IsWorking));

            // The second line's load needs both generators, giving 40; turning the lines off stops
            // one generator, then both, and the idle unit falls back to None.
            var lamp = network.AddLine();
            Assert.Equal(EcuState.Working, network.Ecu.State);
            Assert.True(network.Generator.IsWorking && secondGenerator.IsWorking);
            Assert.Equal(40f, network.Ecu.CurrentProducePower);
            Assert.True(lamp.State);

            lamp.ParentSwitch.Use();
            Assert.Equal(1, new[] { network.Generator, secondGenerator }.Count(generator => generator.IsWorking));
            network.Switch.Use();
            Assert.False(network.Generator.IsWorking || secondGenerator.IsWorking);
            Assert.Equal(EcuState.None, network.Ecu.State);
        }

        [Fact]
        public void LoadOfALineThatIsOnChangesByEachLampOnly()
        {
            var network = AttachedNetwork();
            network.Switch.Use();
            var lamp = network.Level.PlaceAddOn<ElectricConsumerComponent>(network.Wall, 1, "electric_lamp", new Vector3(-39f, 2.5f, 0f));
            // Each lamp joined to the live line adds 15, so one extra lamp gives 30; the third
            // lamp is broken by a crowbar after joining, and its 15 comes off again.
            lamp.OnChangeSwitch(network.Switch);
            Assert.Equal(30f, network.Ecu.CurrentPowerConsumption);
            var thirdLamp = network.Level.PlaceAddOn<ElectricConsumerComponent>(network.Wall, 1, "electric_lamp", new Vector3(-38f, 2.5f, 0f));
            thirdLamp.OnChangeSwitch(network.Switch);
            thirdLamp.GetComponent<ConstructionCustomObject>().Hit(ItemBasePool.GetItem("crowbar"), 1f);
            Assert.Equal(30f, network.Ecu.CurrentPowerConsumption);

            var level = network.SaveAndLoadIntoNewLevel();
            level.Frames(Level.FrameTime);
            Assert.Equal(30f, level.ElectricityManager.GetEcuById(network.Ecu.Id).CurrentPowerConsumption);

            // Switching the line off brings the first level's unit load to 0.
            network.Switch.Use();
            Assert.Equal(0f, network.Ecu.CurrentPowerConsumption);
        }

        [Fact]
        public void EmptyTankStopsTheLineUntilItIsRefilled()
        {
            var network = AttachedNetwork();
            network.Switch.Use();
            // At 8 s the tank still feeds the line; by 11 s it holds no cells, so the unit reports
            // NotEnoughFuel and the lamp is off. One cell and 1.5 s bring it back.
            network.Level.Frames(8f);
            Assert.Equal(EcuState.Working, network.Ecu.State);
            network.Level.Frames(3f);
            Assert.Equal(0, network.FuelTank.CurrentFuelCellsAmount);
            Assert.Equal(EcuState.NotEnoughFuel, network.Ecu.State);
            Assert.False(network.Lamp.State);

            network.FuelTank.CurrentFuelCellsAmount = 1;
            network.Level.Frames(1.5f);
            Assert.Equal(EcuState.Working, network.Ecu.State);
            Assert.True(network.Lamp.State);
        }

        [Fact]
        public void SavedNetworkLoadsAndRelinksById()
        {
            var network = AttachedNetwork();
            network.Switch.Use();

            var level = network.SaveAndLoadIntoNewLevel();
            // Right after loading no unit is registered; one frame registers it and relinks
            // switch, consumer and generator by id with 3 fuel kept, and a second frame lights the
            // consumer.
            Assert.Empty(level.ElectricityManager.ControlUnits);
            level.Frames(Level.FrameTime);

            var ecu = level.ElectricityManager.GetEcuById(network.Ecu.Id);
            var lineSwitch = level.ElectricityManager.GetSwitchById(network.Switch.LineId);
            Assert.Single(level.ElectricityManager.ControlUnits);
            Assert.Single(level.ElectricityManager.Switches);
            Assert.Same(ecu, lineSwitch.ParentEcu);
            Assert.True(lineSwitch.State);
            Assert.Same(lineSwitch, Assert.Single(level.ElectricityManager.Consumers).ParentSwitch);
            Assert.Same(ecu, Assert.Single(level.ElectricityManager.Generators).ParentEcu);
            Assert.Equal(3f, ecu.CurrentFuel);
            Assert.Equal(EcuState.Working, ecu.State);
            level.Frames(Level.FrameTime);
            Assert.True(level.ElectricityManager.Consumers[0].State);
        }

        [Fact]
        public void ConsumerLoadedOntoAnotherSwitchLeavesItsOldOne()
        {
            var network = AttachedNetwork();
            var lamp = network.AddLine();
            // Giving the first lamp the new lamp's model moves it onto the new line's switch, and
            // the old switch then draws nothing.
            network.Lamp.SetModel(lamp.GetModel());

            Assert.Same(lamp.ParentSwitch, network.Lamp.ParentSwitch);
            Assert.Equal(0f, network.Switch.CurrentPowerConsumption);
        }
    }
}

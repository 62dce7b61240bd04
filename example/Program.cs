/*
 * Command-line driver that plays scripted scenarios, called jobs, against freshly built levels and
 * prints what it observes. Main checks every argument against the Jobs table, then runs the
 * selected jobs, or all of them when there are no arguments. Each job builds its own level through
 * StartLevel and drives it by moving objects, calling game methods and advancing simulated time.
 * Electricity and Constructions start a second level to load their saves into. Contents and
 * Figures format inventory boxes and control units for the "> " lines that Print writes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Controllers.PlayerControllers.ItemControllers;
using Assets.Scripts.Controllers.World.Base;
using Assets.Scripts.Models;
using Assets.Scripts.Models.FactoryManager;
using Assets.Scripts.Models.Interactive.Electricity.Base;
using Assets.Scripts.Models.Interactive.Electricity.Base.ControlUnit;
using Assets.Scripts.Models.Items;
using Assets.Scripts.Models.MapConstructions;
using Assets.Scripts.Models.MultiplayerWorld;
using Assets.Scripts.Models.SaveModels;
using Assets.Scripts.UI.GameUi.Electricity;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// Starts the level and plays the player's part in each job through the game's own calls,
    /// printing what happens. With job names as arguments only those are played.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Job names are the command-line arguments, and each maps to the method that plays that
        /// job.
        /// </summary>
        private static readonly Dictionary<string, Action> Jobs = new Dictionary<string, Action>
        {
            { "start", Start },
            { "turret", Turret },
            { "rain", Rain },
            { "fish", Fish },
            { "water", Water },
            { "usable", Usable },
            { "electricity", Electricity },
            { "loot", Loot },
            { "constructions", Constructions }
        };

        public static int Main(string[] args)
        {
            // Every unknown name is reported together, and the program exits with 1 before any job
            // runs.
            var unknown = args.Where(arg => !Jobs.ContainsKey(arg)).ToList();
            if (unknown.Count > 0)
            {
                Console.WriteLine("Unknown job " + string.Join(", ", unknown) + "; the jobs are: " + string.Join(" ", Jobs.Keys));
                return 1;
            }
            // The filter walks Jobs rather than args, so repeated names run a job once: "turret
            // turret" plays Turret a single time.
            foreach (var job in Jobs.Where(job => args.Length == 0 || args.Contains(job.Key)))
            {
                Console.WriteLine("=== " + job.Key);
                job.Value();
                Console.WriteLine();
            }
            return 0;
        }

        /// <summary>
        /// The "&gt; " prefix sets observed state apart from the "=== name" job headers.
        /// </summary>
        private static void Print(string line)
        {
            Console.WriteLine("> " + line);
        }

        /// <summary>
        /// The first frame starts the GameManager, which starts the level.
        /// </summary>
        public static Level StartLevel()
        {
            // After Load nothing has run, and this one step is the first frame that starts
            // everything.
            var level = Level.Load();
            level.Frames(Level.FrameTime);
            return level;
        }

        //------------------------------------------------------------------------------------------------------------------
        private static void Start()
        {
            // Prints the state of each part straight after the first frame, before any input.
            var level = StartLevel();
            var stats = level.Player.PlayerStatsController;
            Print("player: HP " + stats.Hp + ", day " + stats.TotalInGameDays);
            Print("turret: " + level.Turret.State + ", HP " + level.Turret.CurrentLifePoints + "/" + level.Turret.MaxLifePoints);
            Print("fish: HP " + level.Fish.GetHp() + "/" + level.Fish.GetMaxHp() + ", far from the player " + level.Fish.IsFarFromPlayer());
            Print("rain: " + level.WeatherManager.CurrentEvent.GetType().Name + " " + level.WeatherManager.CurrentEvent.Status + " at day time " + level.Sky.DayTime.ToString("0.000"));
            foreach (var lootBox in level.LootBoxes.Values)
            {
                Print(lootBox.LootBoxType + " box: " + Contents(lootBox));
            }
        }

        /// <summary>
        /// Lists each holder as its item's first name and amount. Liquid cans also show their fluid
        /// to one decimal, as in "can x1 (0.5 fluid)". An empty inventory leaves nothing after the
        /// colon.
        /// </summary>
        public static string Contents(InventoryBox box)
        {
            return box.Name + ", " + box.MaxSlots + " slots, unmoveable " + box.Unmoveable + ": "
                + string.Join(", ", box.Inventory.Select(holder => holder.Item.Names[0] + " x" + holder.Amount
                    + (holder is LiquidCanItemHolder ? " (" + ((LiquidCanItemHolder) holder).FluidAmount.ToString("0.0") + " fluid)" : "")));
        }

        //------------------------------------------------------------------------------------------------------------------
        private static void Turret()
        {
            var level = StartLevel();
            var turret = level.Turret;
            var stats = level.Player.PlayerStatsController;

            // Ten units along the turret's forward axis is inside its 20-unit radius and dead
            // centre of its 120-degree view.
            level.Player.transform.position = turret.transform.position + turret.transform.forward * 10f;
            Print("player walks up to where the patrolling turret looks, " + level.Player.transform.position + ", with HP " + stats.Hp);
            level.Frames(3f);
            Print("after 3 s: player HP " + stats.Hp + ", turret forward " + turret.transform.forward);

            // The origin is 100 units from the turret, well outside its radius.
            level.Player.transform.position = Vector3.zero;
            level.Frames(1f);
            // Forward is sampled one second after the player leaves, then compared with its value
            // six seconds later.
            var forward = turret.transform.forward;
            level.Frames(6f);
            Print("player left; patrolling turret turned from " + forward + " to " + turret.transform.forward);

            // Three units along z puts the player within blast range of the turret at x 100.
            level.Player.transform.position = new Vector3(100f, 0f, 3f);
            var rifle = ItemBasePool.GetItem("rifle");
            // The loop stops only once Hit moves the turret out of Enabled. Each hit's HP is
            // printed on the way.
            while (turret.State == Assets.Scripts.Controllers.World.Technics.Turret.TurrelState.Enabled)
            {
                turret.Hit(rifle, 1f);
                Print("rifle hit: turret HP " + turret.CurrentLifePoints);
            }
            // The position is taken before the frame so the print can show how far the explosion
            // moved the player.
            var position = level.Player.transform.position;
            level.Frames(1f);
            Print("turret " + turret.State + ": explosion " + turret.Explosion.isPlaying + ", model " + turret.TurelModel.activeSelf + ", broken model " + turret.BrokenTurelModel.activeSelf);
            Print("blast pushed the player from " + position + " to " + level.Player.transform.position + ", HP " + stats.Hp);
            // This hit lands after the turret has left Enabled.
            turret.Hit(rifle, 1f);
            Print("a further hit leaves HP " + turret.CurrentLifePoints);
        }

        //------------------------------------------------------------------------------------------------------------------
        private static void Rain()
        {
            var level = StartLevel();
            var sky = level.Sky;
            // The event is captured once, so every print shows this same event object.
            var rain = level.WeatherManager.CurrentEvent;
            var thunder = false;
            // Seconds 0 to 110 give 111 one-second steps, printing before the step on every tenth
            // second, which is 12 prints. At one in-game minute per second this covers 110 in-game
            // minutes.
            for (var second = 0; second <= 110; second++)
            {
                if (second % 10 == 0)
                {
                    Print("day time " + sky.DayTime.ToString("0.000") + ": " + rain.Status + ", rain object " + level.WeatherManager.RainObject.activeSelf
                        + ", clouds " + sky.Clouds.Brightness.ToString("0.00") + "/" + sky.Clouds.Coverage.ToString("0.00") + "/" + sky.Clouds.Opacity.ToString("0.00") + "/" + sky.Clouds.Size.ToString("0.00")
                        + ", day light " + sky.Day.LightIntensity.ToString("0.00") + ", drops " + level.WeatherManager.RainDropsEmitter.maxEmission.ToString("0")
                        + ", rain sound " + (level.SoundManager.IsPlaying("rain_looped") ? level.SoundManager.GetVolume("rain_looped").ToString("0.00") : "off"));
                }
                level.Frames(1f);
                // Thunder is checked after each step, and only its first occurrence is printed.
                if (!thunder && (level.SoundManager.IsPlaying("thunder_near") || level.SoundManager.IsPlaying("thunder_far")))
                {
                    thunder = true;
                    Print("lightning flashed and thunder rolled at day time " + sky.DayTime.ToString("0.000"));
                }
            }
        }

        //------------------------------------------------------------------------------------------------------------------
        private static void Fish()
        {
            var level = StartLevel();
            var fish = level.Fish;
            // The fish is marked busy and reset to the centre of the lake before it is watched.
            fish.SetBusy(true);
            fish.SetPosition(new Vector3(0f, -5f, 40f));
            var largestX = float.MinValue;
            // 200 frames of 0.05 s make 10 seconds, reported every 40 frames, so every 2 seconds.
            // Starting largestX at float.MinValue lets the first frame's x replace it.
            for (var frame = 1; frame <= 200; frame++)
            {
                level.Frames(Level.FrameTime);
                largestX = Mathf.Max(largestX, fish.transform.position.x);
                if (frame % 40 == 0)
                {
                    Print("busy fish at " + fish.transform.position + ", far from the player " + fish.IsFarFromPlayer() + ", rod distance² " + fish.SqrDistToFishingRod);
                }
            }
            Print("the shelf lies under x > 1 and the fish turned back from it: its largest x was " + largestX.ToString("0.00"));

            // The rod's last in-water point is set to the fish's start, and the rod becomes the
            // equipped item controller before the next frame.
            var rod = level.Player.gameObject.AddComponent<RodItemController>();
            rod.PrevInWaterPos = new Vector3(0f, -5f, 40f);
            level.Player.PlayerEquipmentController.CurrentItemController = rod;
            level.Frames(Level.FrameTime);
            Print("with a rod held: rod distance² " + fish.SqrDistToFishingRod.ToString("0.00"));

            fish.SetBusy(false);
            level.Frames(Level.FrameTime);
            Print("not busy: parked at " + fish.transform.position + ", animation playing " + fish.GetComponent<Animation>().isPlaying);

            var hatchet = ItemBasePool.GetItem("metal_hatchet");
            // The 0.2 multiplier is applied first, then a full-strength hit.
            fish.Hit(hatchet, 0.2f);
            Print("hatchet hit x0.2: HP " + fish.GetHp() + ", dead " + fish.IsDead);
            fish.Hit(hatchet, 1f);
            // The WorldItem is read from the fish after the second hit.
            var worldItem = fish.GetComponent<WorldItem>();
            Print("hatchet hit: HP " + fish.GetHp() + ", dead " + fish.IsDead + ", animation playing " + fish.GetComponent<Animation>().isPlaying
                + ", roll " + fish.transform.localEulerAngles.z);
            Print("it is now a world item holding " + worldItem.ItemHolder.Item.Names[0] + ", in the world pool " + WorldObjectsPool.WorldItems.Values.Contains(worldItem));
        }

        //------------------------------------------------------------------------------------------------------------------
        private static void Water()
        {
            var level = StartLevel();
            var water = level.Water;
            // Quality 1 and quality 0 are compared by which of the two meshes stays active.
            water.SetWaterQuality(1);
            Print("quality 1: high mesh " + water.WaterMeshHiQuality.gameObject.activeSelf + ", old mesh " + water.WaterMeshOld.gameObject.activeSelf);

            WalkWaterPath(level, "real head");
            // Disabling the real head's collider and enabling the dummy's repeats the same walk
            // with the dummy head touching the water.
            level.Head.GetComponent<BoxCollider>().enabled = false;
            level.DummyHead.GetComponent<BoxCollider>().enabled = true;
            WalkWaterPath(level, "dummy head");

            water.SetWaterQuality(0);
            Print("quality 0: high mesh " + water.WaterMeshHiQuality.gameObject.activeSelf + ", old mesh " + water.WaterMeshOld.gameObject.activeSelf);
            // At y -2 the head sits at -1.2, below the surface at 0.
            level.Player.transform.position = new Vector3(0f, -2f, 40f);
            level.Frames(Level.FrameTime);
            Print("diving with the old mesh: its renderer enabled " + water.WaterMeshOld.enabled);
        }

        private static void WalkWaterPath(Level level, string headName)
        {
            // At y 0.5 the body box spans -0.5 to 1.5 and reaches into the water, while the head
            // at 1.3 stays above it. At y -2 the head at -1.2 is submerged. Vector3.zero is at z
            // 0, outside the lake's z 20 to 60, so the last step leaves the water.
            var steps = new[] { new Vector3(0f, 0.5f, 40f), new Vector3(0f, -2f, 40f), new Vector3(0f, 0.5f, 40f), Vector3.zero };
            var names = new[] { "wades in", "dives", "surfaces", "walks out" };
            for (var i = 0; i < steps.Length; i++)
            {
                level.Player.transform.position = steps[i];
                // Each position gets one frame before the head and mesh state are read.
                level.Frames(Level.FrameTime);
                var hiQuality = level.Water.WaterMeshHiQuality;
                Print(headName + ": player " + names[i] + ": in water " + level.Head.IsInWater + ", under water " + level.Head.IsUnderWater
                    + ", camera " + level.Player.PlayerCameraFxController.CameraMode + ", mesh roll " + hiQuality.transform.localEulerAngles.z
                    + " y " + hiQuality.transform.localPosition.y.ToString("0.0") + ", density " + hiQuality.material.GetFloat("Density")
                    + ", render queue " + hiQuality.GetComponent<RenderQueueWaterEditor>().renderQueueIndex);
            }
        }

        //------------------------------------------------------------------------------------------------------------------
        private static void Usable()
        {
            var level = StartLevel();
            // Use is called once unlocked and once locked, printing each result.
            Print("use: " + level.UsableObject.Use(level.Player));
            level.UsableObject.Locked = true;
            Print("use while locked: " + level.UsableObject.Use(level.Player));
        }

        //------------------------------------------------------------------------------------------------------------------
        private static void Electricity()
        {
            var network = Network.Build(StartLevel());
            var level = network.Level;
            var ecu = network.Ecu;
            // Printed before Attach, to compare the switch's line id with its value after it joins
            // the unit.
            Print("unit registered under its Id " + ecu.Id + "; the switch waits as " + network.Switch.LineId);
            network.Attach();
            Print("attached: switch " + network.Switch.LineId + ", generator of " + network.Generator.Power + " power, tank of " + network.FuelTank.CurrentFuelCellsAmount + " cells; unit " + Figures(ecu));

            // The first Use turns the switch on. The 4 s and then 10 s steps make the 14 s
            // reported.
            network.Switch.Use();
            Print("switch on: unit " + Figures(ecu) + ", generator working " + network.Generator.IsWorking + ", lamp " + network.Lamp.State);
            level.Frames(4f);
            Print("after 4 s: unit " + Figures(ecu) + ", tank " + network.FuelTank.CurrentFuelCellsAmount + " cells");
            level.Frames(10f);
            Print("after 14 s: unit " + Figures(ecu) + ", lamp " + network.Lamp.State);
            // Setting the cells directly stands for a refill, followed by 1.5 s.
            network.FuelTank.CurrentFuelCellsAmount = 2;
            level.Frames(1.5f);
            Print("tank refilled with 2 cells: unit " + Figures(ecu) + ", lamp " + network.Lamp.State);

            var secondLamp = network.AddLine();
            Print("second line " + secondLamp.ParentSwitch.LineId + " on: unit " + Figures(ecu) + ", lamps " + network.Lamp.State + "/" + secondLamp.State);
            // This is the second Use of that switch; AddLine made the first.
            secondLamp.ParentSwitch.Use();
            level.Frames(Level.FrameTime);
            Print("second line off: unit " + Figures(ecu) + ", lamps " + network.Lamp.State + "/" + secondLamp.State);

            // The unit is used twice with a frame after each, printing the unit, generator and
            // lamp after both uses.
            ecu.Use();
            level.Frames(Level.FrameTime);
            Print("unit used: " + ecu.State + ", generator working " + network.Generator.IsWorking + ", lamp " + network.Lamp.State);
            ecu.Use();
            level.Frames(Level.FrameTime);
            Print("unit used again: " + ecu.State + ", generator working " + network.Generator.IsWorking + ", lamp " + network.Lamp.State);

            // The long tap needs a frame before its dialog text is read. The generator's dialog is
            // read straight after Use.
            ecu.ByLongTapUse();
            level.Frames(Level.FrameTime);
            Print("long tap shows: " + level.DialogText("ECUDialogView").Replace("\n", "; "));
            network.Generator.Use();
            Print("generator shows: " + level.DialogText("GeneratorDialogView").Replace("\n", "; "));

            var loaded = network.SaveAndLoadIntoNewLevel();
            loaded.Frames(Level.FrameTime);
            // The loaded parts are looked up by the original unit and switch ids, so those ids
            // must survive the save. First throws if no loaded consumer hangs on the switch.
            var loadedEcu = loaded.ElectricityManager.GetEcuById(ecu.Id);
            var loadedSwitch = loaded.ElectricityManager.GetSwitchById(network.Switch.LineId);
            var loadedLamp = loaded.ElectricityManager.Consumers.First(consumer => consumer.ParentSwitch == loadedSwitch);
            Print("saved and loaded: unit " + ecu.Id + " " + Figures(loadedEcu) + "; switch " + loadedSwitch.LineId + " on " + loadedSwitch.State
                + " of unit " + loadedSwitch.ParentEcu.Id + "; lamp " + loadedLamp.State + "; generators " + loaded.ElectricityManager.Generators.Count(g => g.ParentEcu == loadedEcu));
        }

        public static string Figures(ElectricalControlUnitInteractive ecu)
        {
            // Reads as "State (power cur/max, load n, fuel cur/max, n per hour)".
            return ecu.State + " (power " + ecu.CurrentProducePower + "/" + ecu.MaxProducePower + ", load " + ecu.CurrentPowerConsumption
                + ", fuel " + ecu.CurrentFuel + "/" + ecu.MaxFuel + ", " + ecu.CurrentFuelConsumptionPerHour + " per hour)";
        }

        //------------------------------------------------------------------------------------------------------------------
        private static void Loot()
        {
            var level = StartLevel();
            foreach (var lootBox in level.LootBoxes.Values)
            {
                Print(lootBox.LootBoxType + " box: " + Contents(lootBox));
            }
            // The day is raised before Init so the random box rolls again on day 40.
            level.Player.PlayerStatsController.TotalInGameDays = 40;
            var randomBox = level.LootBoxes[LootType.Random];
            randomBox.Init(level.GameManager);
            Print("rolled again on day 40: " + Contents(randomBox));
        }

        //------------------------------------------------------------------------------------------------------------------
        private static void Constructions()
        {
            var level = StartLevel();
            var manager = level.ConstructionManager;
            var wall = level.BuildWall(new Vector3(-40f, 0f, 0f));
            var upperWall = level.BuildWall(new Vector3(-40f, 3f, 0f));
            // Index 0 is Placer0, three units up, matching the upper wall's y of 3.
            var topPlacer = wall.GetComponentsInChildren<ConstructionPartPlacer>()[0];
            wall.Place(upperWall, topPlacer);
            Print("upper wall placed: top placer shown " + topPlacer.gameObject.activeSelf + ", wall holds it " + (wall.GetObjectInPlacerType(ConstructionObjectType.Wall) == upperWall));

            // Placer 0 is on the +z face and placer 1 on the -z face, so the aimed z of +0.3 and
            // -0.3 fall on the matching sides.
            var shelf = level.PlaceAddOn<ConstructionCustomObject>(upperWall, 0, "wood_shelf", new Vector3(-39f, 5f, 0.3f));
            var lamp = level.PlaceAddOn<ElectricConsumerComponent>(upperWall, 1, "electric_lamp", new Vector3(-41f, 4f, -0.3f));
            Print("shelf placed where aimed at local " + shelf.transform.localPosition + "; lamp's part initialized " + level.ElectricityManager.Consumers.Contains(lamp));

            // Placers are counted and add-on colliders read while the mode is on, and the mode is
            // then switched back off.
            wall.EnableConstructionMode(true);
            Print("construction mode: free placers shown " + wall.GetComponentsInChildren<ConstructionPartPlacer>().Length + " of 2, add-on placers enabled "
                + string.Join("/", wall.CustomPlacedObjects.Keys.Select(placer => placer.Collider.enabled)));
            wall.EnableConstructionMode(false);

            level.CustomTemplate.transform.position = shelf.transform.position;
            level.Frames(Level.FrameTime);
            Print("add-on template over the shelf: can install " + level.CustomTemplate.CanInstall);
            level.CustomTemplate.transform.position = new Vector3(-40f, 30f, 0f);
            level.Frames(Level.FrameTime);
            Print("template moved away: can install " + level.CustomTemplate.CanInstall);

            // Every construction's JSON goes into one array, which is turned into text and parsed
            // again for the new level.
            var saveJson = new JSONObject(JSONObject.Type.ARRAY);
            foreach (var construction in manager.Constructions)
            {
                saveJson.Add(construction.GetSerializedObject().GetSerializedJson());
            }
            var saveText = saveJson.ToString();
            Print("saved: " + saveText);

            var loaded = StartLevel();
            loaded.ConstructionManager.LoadConstructions(new JSONObject(saveText).list.Select(json => new ConstructionObjectSaveModel(json)).ToList());
            // One frame after loading is needed before the electricity manager's consumers are
            // counted.
            loaded.Frames(Level.FrameTime);
            foreach (var construction in loaded.ConstructionManager.Constructions)
            {
                Print("loaded " + construction.GetCommonId() + " at " + construction.transform.position + ", HP " + construction.GetHp()
                    + ", parent " + (construction.Parent != null ? construction.Parent.GetCommonId() : "none") + ", add-ons " + construction.CustomPlacedObjects.Values.Where(list => list != null).Sum(list => list.Count));
            }
            Print("loaded lamp initialized on the next frame: " + loaded.ElectricityManager.Consumers.Count);

            // IsLegacy is set only around this call and cleared again. Placer id 5 is past a
            // wood_wall's two add-on placers, 0 and 1.
            SceneSaveModel.IsLegacy = true;
            var legacyWall = loaded.BuildWall(new Vector3(-50f, 0f, 0f));
            legacyWall.PlaceCustomObjects(new List<CustomConstructionObjectSaveModel> { new CustomConstructionObjectSaveModel { Id = "legacy", BaseItemName = "wood_shelf", ParentPlacerId = 5, Hp = 20f } });
            SceneSaveModel.IsLegacy = false;
            var legacyShelf = legacyWall.CustomPlacedObjects.First(kvp => kvp.Value != null);
            Print("legacy shelf of old placer 5 on placer " + legacyShelf.Value[0].IdInParent + " at local " + legacyShelf.Value[0].transform.localPosition);

            var hatchet = ItemBasePool.GetItem("metal_hatchet");
            var crowbar = ItemBasePool.GetItem("crowbar");
            // The world item count beforehand lets the later prints count, and Skip past, only the
            // new drops.
            var items = WorldObjectsPool.WorldItems.Count;
            lamp.GetComponent<ConstructionCustomObject>().Hit(crowbar, 1f);
            Print("crowbar breaks the lamp at once: lamp left the network " + !level.ElectricityManager.Consumers.Contains(lamp) + ", world items dropped " + (WorldObjectsPool.WorldItems.Count - items));
            shelf.Hit(hatchet, 1f);
            Print("hatchet hit brings the shelf to HP " + shelf.GetHp() + " and breaks it: shelf still placed " + upperWall.CustomPlacedObjects.Values.Any(list => list != null && list.Contains(shelf)));
            var hits = 0;
            // The wall is hit until the manager no longer lists it, counting the hits taken.
            while (manager.Constructions.Contains(upperWall))
            {
                upperWall.Hit(hatchet, 1f);
                hits++;
            }
            Print("upper wall of 100 HP broke on hatchet hit " + hits + ": top placer shown " + topPlacer.gameObject.activeSelf + ", constructions left " + manager.Constructions.Count
                + ", world items " + string.Join(", ", WorldObjectsPool.WorldItems.Values.Skip(items).Select(item => item.ItemHolder.Item.Names[0] + " x" + item.ItemHolder.Amount)));
        }
    }
}

/*
 * Builds a test scene in code and hands it back as a Level whose public fields let callers drive
 * it and read it. Load resets EngineLoop and registers the construction prefabs under
 * "Constructions/" in Resources before any scene object is made. It then puts the managers on one
 * GameObject and wires their references by hand, the way inspector values would be set. After that
 * it adds two hidden dialog views, the world with its sky and weather, the player, the lake and
 * fish, the turret, the loot boxes, a hatch and an add-on template. Nothing moves until Frames
 * advances EngineLoop in FrameTime steps. BuildWall, PlaceAddOn and DialogText then act on the
 * built scene through its managers and hierarchy.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Controllers;
using Assets.Scripts.Controllers.Characters.PlayerControllers;
using Assets.Scripts.Controllers.PlayerControllers;
using Assets.Scripts.Controllers.World;
using Assets.Scripts.Controllers.World.Base;
using Assets.Scripts.Controllers.World.Technics;
using Assets.Scripts.Controllers.World.Technics.Turret;
using Assets.Scripts.Controllers.World.Underwater;
using Assets.Scripts.Controllers.World.Wheather;
using Assets.Scripts.Models;
using Assets.Scripts.Models.FactoryManager;
using Assets.Scripts.Models.Interactive.Electricity.Base;
using Assets.Scripts.Models.Interactive.Electricity.Base.ControlUnit;
using Assets.Scripts.Models.Items;
using Assets.Scripts.Models.MapConstructions;
using Assets.Scripts.Tools;
using Assets.Scripts.UI.GameUi.Electricity;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// The level scene as the engine would load it: its objects, components and inspector values,
    /// and the construction prefabs registered with Resources. The first frame starts the
    /// GameManager, which starts the level.
    /// </summary>
    public class Level
    {
        /// <summary>
        /// The step length that Frames hands to EngineLoop.Run. At 0.05 s, one simulated second
        /// would be twenty steps, and StartLevel advances by exactly one step.
        /// </summary>
        public const float                  FrameTime = 0.05f;

        /// <summary>
        /// Every field below is assigned during Load or one of its Build helpers. None is valid on
        /// a Level made any other way.
        /// </summary>
        public GameManager                  GameManager;
        public PlayerViewController         Player;
        public PlayerHeadObject             Head;
        public DummyPlayerHeadObject        DummyHead;
        public TOD_Sky                      Sky;
        public WeatherManager               WeatherManager;
        public WaterVolumeController        Water;
        public FishController               Fish;
        public TurrelController             Turret;
        public UsableObject                 UsableObject;
        public ConstructionCustomTemplate   CustomTemplate;
        /// <summary>
        /// Load adds one box per LootType value, so each enum value has exactly one entry.
        /// </summary>
        public Dictionary<LootType, LootInventoryBox> LootBoxes = new Dictionary<LootType, LootInventoryBox>();

        /// <summary>
        /// These three properties reach through GameManager on every read and cache nothing. They
        /// only work once Load has assigned GameManager, LevelManager and the managers on them.
        /// </summary>
        public SoundManager                 SoundManager { get { return GameManager.SoundManager; } }
        public ElectricityManager           ElectricityManager { get { return GameManager.LevelManager.ElectricityManager; } }
        public ConstructionManager          ConstructionManager { get { return GameManager.LevelManager.ConstructionManager; } }

        /// <summary>
        /// Loads a fresh scene; nothing in it has started until the first frame runs.
        /// </summary>
        public static Level Load()
        {
            // The reset comes ahead of prefab registration and every new GameObject below, so
            // whatever it clears cannot include this level's own objects. This matters because
            // some jobs load a second level after a first.
            EngineLoop.Reset();
            // Prefabs are registered under the same names as the items that BuildWall and
            // PlaceAddOn later fetch.
            RegisterPrefabs();
            var level = new Level();

            // GameManager, LevelManager, SoundManager, ElectricityManager and ConstructionManager
            // share one GameObject. The Level properties above rely on each reference assigned
            // here.
            var managers = new GameObject("GameManager");
            var gameManager = level.GameManager = managers.AddComponent<GameManager>();
            var levelManager = gameManager.LevelManager = managers.AddComponent<LevelManager>();
            gameManager.SoundManager = managers.AddComponent<SoundManager>();
            levelManager.ElectricityManager = managers.AddComponent<ElectricityManager>();
            levelManager.ConstructionManager = managers.AddComponent<ConstructionManager>();

            // Both dialog views are direct children of Display, because DialogText finds them with
            // transform.Find by name. Each gets an "Info" Text child, which is what DialogText
            // reads.
            var display = new GameObject("Display");
            gameManager.DisplayManager = display.AddComponent<DisplayManager>();
            var ecuDialog = Child(display, "ECUDialogView", Vector3.zero);
            ecuDialog.SetActive(false);
            ecuDialog.AddComponent<ElectricalControlUnitDialogView>().InfoText = Child(ecuDialog, "Info", Vector3.zero).AddComponent<Text>();
            var generatorDialog = Child(display, "GeneratorDialogView", Vector3.zero);
            generatorDialog.SetActive(false);
            generatorDialog.AddComponent<GeneratorDialogView>().InfoText = Child(generatorDialog, "Info", Vector3.zero).AddComponent<Text>();

            // These builders run after the managers exist because they write into levelManager
            // (WorldController, Player) and into the level's fields.
            BuildWorld(level, levelManager);
            BuildPlayer(level, levelManager);
            BuildWater(level);
            BuildTurret(level);

            // Each box's z comes from a post-incremented counter. With x fixed at -20, the first
            // box sits at z -10, the second at -13, the third at -16, and so on three units apart.
            var lootType = 0;
            foreach (LootType type in System.Enum.GetValues(typeof(LootType)))
            {
                var lootBox = SceneObject(type + "Loot", new Vector3(-20f, 0f, -10f - 3f * lootType++)).AddComponent<LootInventoryBox>();
                lootBox.LootBoxType = type;
                level.LootBoxes[type] = lootBox;
            }

            // The hatch is placed at z 10, on the opposite side of z 0 from the loot boxes.
            level.UsableObject = SceneObject("Hatch", new Vector3(-20f, 0f, 10f)).AddComponent<UsableObject>();

            // The template is parked at y 30 and x -40, above where the jobs build walls. The
            // Constructions job moves it over a shelf and then back to this exact spot.
            var template = SceneObject("CustomTemplate", new Vector3(-40f, 30f, 0f));
            level.CustomTemplate = template.AddComponent<ConstructionCustomTemplate>();
            // The half-unit trigger box is the template's only collider.
            Box(template, new Vector3(0.5f, 0.5f, 0.5f), true);
            return level;
        }

        /// <summary>
        /// Advances the whole scene by the given simulated time, in FrameTime steps.
        /// </summary>
        public void Frames(float seconds)
        {
            EngineLoop.Run(seconds, FrameTime);
        }

        /// <summary>
        /// The player's part: builds a wood wall from its item at the position.
        /// </summary>
        public ConstructionObject BuildWall(Vector3 position)
        {
            // The item is cast to ItemConstruction, so the cast throws if "wood_wall" is not one.
            // The wall is created at the given position with zero rotation.
            return ConstructionManager.CreateConstruction((ItemConstruction) ItemBasePool.GetItem("wood_wall"), position, Vector3.zero);
        }

        /// <summary>
        /// The player's part: places an add-on on one of the construction's add-on placers at the
        /// aimed point.
        /// </summary>
        public T PlaceAddOn<T>(ConstructionObject construction, int placerIndex, string itemName, Vector3 aimedPoint) where T : Component
        {
            // The index picks among the wall's ConstructionCustomPartPlacer children. A wood_wall
            // has only two of them, CustomPlacer0 on the +z face and CustomPlacer1 on the -z face,
            // so only 0 and 1 are valid for it. Any other index throws IndexOutOfRangeException.
            var placer = construction.GetComponentsInChildren<ConstructionCustomPartPlacer>()[placerIndex];
            construction.PlaceCustomObject((ItemConstructionCustom) ItemBasePool.GetItem(itemName), placer, aimedPoint);
            // The placer's last listed object is taken as the add-on just placed. GetComponent
            // returns null when that object has no T.
            return construction.CustomPlacedObjects[placer].Last().GetComponent<T>();
        }

        public string DialogText(string dialogName)
        {
            // Find only searches Display's direct children by name, so "ECUDialogView" and
            // "GeneratorDialogView" are the names that work. The first Text below the view is its
            // Info text.
            return GameManager.DisplayManager.transform.Find(dialogName).GetComponentInChildren<Text>().text;
        }

        //------------------------------------------------------------------------------------------------------------------
        private static void BuildWorld(Level level, LevelManager levelManager)
        {
            // WorldController, WeatherManager and TOD_Sky share the World object, and the weather
            // gets the sky as its SkyController.
            var world = new GameObject("World");
            var worldController = levelManager.WorldController = world.AddComponent<WorldController>();
            var weather = level.WeatherManager = worldController.WeatherManager = world.AddComponent<WeatherManager>();

            // One in-game minute passes in a second; the rain starts 14.4 minutes after the load.
            var sky = level.Sky = weather.SkyController = world.AddComponent<TOD_Sky>();
            // A 24-minute day started at DayTime 0.3 begins 7.2 real minutes into that day. Each
            // light intensity is assigned to the sky and the weather together, so the two cannot
            // start out different.
            sky.DayLengthInMinutes = 24f;
            sky.DayTime = 0.3f;
            sky.Day.LightIntensity = weather.DayLightIntens = 1f;
            sky.Night.LightIntensity = weather.NightLightIntens = 0.2f;
            sky.Clouds.Brightness = 1f;
            sky.Clouds.Coverage = 0.1f;
            sky.Clouds.Opacity = 0.2f;
            sky.Clouds.Size = 3f;

            // The rain start, 0.31, is only 0.01 of a day past the starting time of 0.3.
            weather.RainStartDayTime = 0.31f;
            weather.RainStartMinutes = 30;
            weather.RainProcessMinutes = 20;
            weather.RainEndMinutes = 30;
            // The rain object sits 20 units up and starts inactive. The Rain job prints its
            // activeSelf as the weather changes.
            var rain = weather.RainObject = Child(world, "Rain", new Vector3(0f, 20f, 0f));
            rain.SetActive(false);
            weather.RainDropsEmitter = rain.AddComponent<MeshParticleEmitter>();
            weather.RainParticleRenderer = rain.AddComponent<ParticleRenderer>();
        }

        private static void BuildPlayer(Level level, LevelManager levelManager)
        {
            // The player gets a solid 1×2×1 box centred on its position, so at y 0 it spans y -1
            // to 1.
            var player = new GameObject("Player");
            var pvc = level.Player = levelManager.Player = player.AddComponent<PlayerViewController>();
            pvc.PlayerStatsController = player.AddComponent<PlayerStatsController>();
            // The level starts on day 3. The Loot job raises this to 40 before rolling the random
            // box again.
            pvc.PlayerStatsController.TotalInGameDays = 3;
            pvc.PlayerMovementController = player.AddComponent<PlayerMovementController>();
            pvc.PlayerEquipmentController = player.AddComponent<PlayerEquipmentController>();
            pvc.PlayerCameraFxController = player.AddComponent<PlayerCameraFxController>();
            Box(player, new Vector3(1f, 2f, 1f), false);

            // The head sits 0.8 above the player's centre and carries the camera and a solid 0.3
            // box. The Water job reads its IsInWater and IsUnderWater.
            var head = Child(player, "Head", new Vector3(0f, 0.8f, 0f));
            level.Head = head.AddComponent<PlayerHeadObject>();
            level.Head.Player = pvc;
            head.AddComponent<Camera>();
            Box(head, new Vector3(0.3f, 0.3f, 0.3f), false);

            // The dummy head's collider is off unless the camera leaves the head.
            var dummyHead = Child(player, "DummyHead", new Vector3(0f, 0.8f, 0f));
            level.DummyHead = dummyHead.AddComponent<DummyPlayerHeadObject>();
            level.DummyHead.PlayerRealHead = level.Head;
            // The collider is left disabled here. The Water job turns it on, and turns the real
            // head's off, to walk the same path again.
            Box(dummyHead, new Vector3(0.3f, 0.3f, 0.3f), false).enabled = false;
        }

        /// <summary>
        /// A lake 40 units wide, 10 deep with its surface at y 0, its bed at y -10 and a shelf up to
        /// y -6 where x is above 1. The fish swims at y -5.
        /// </summary>
        private static void BuildWater(Level level)
        {
            // Centred at (0, -5, 40), the 40-unit trigger spans x -20 to 20 and z 20 to 60. The
            // origin, where several jobs park the player, therefore lies outside it.
            var water = SceneObject("Water", new Vector3(0f, -5f, 40f));
            var controller = level.Water = water.AddComponent<WaterVolumeController>();
            Box(water, new Vector3(40f, 10f, 40f), true);
            controller.ReflectionScript = water.AddComponent<AQUAS_Reflection>();
            // A local y of 5 on a volume centred at -5 puts both water meshes at world y 0, the
            // surface.
            var hiQuality = Child(water, "WaterHiQuality", new Vector3(0f, 5f, 0f));
            controller.WaterMeshHiQuality = hiQuality.AddComponent<MeshRenderer>();
            // 2800 is the render queue index that WalkWaterPath prints after each step.
            hiQuality.AddComponent<RenderQueueWaterEditor>().renderQueueIndex = 2800;
            controller.WaterMeshOld = Child(water, "WaterOld", new Vector3(0f, 5f, 0f)).AddComponent<MeshRenderer>();

            // The bed, centred at y -11 and 2 units tall, tops out at -10. The shelf, centred at x
            // 11 and 20 wide, starts at x 1, and its 4-unit height centred at -8 reaches -6.
            Box(SceneObject("LakeBed", new Vector3(0f, -11f, 40f)), new Vector3(40f, 2f, 40f), false);
            Box(SceneObject("Shelf", new Vector3(11f, -8f, 40f)), new Vector3(20f, 4f, 40f), false);

            // The fish starts at the centre of the water volume, the same point the Fish job
            // resets it to.
            var fish = SceneObject("Fish", new Vector3(0f, -5f, 40f));
            level.Fish = fish.AddComponent<FishController>();
            fish.AddComponent<Animation>();
        }

        /// <summary>
        /// The muzzle looks along the gun, which looks along the turret, so it points at a player
        /// the turret faces.
        /// </summary>
        private static void BuildTurret(Level level)
        {
            // The turret stands at x 100, a hundred units from the origin where the player starts.
            var turretGo = SceneObject("Turret", new Vector3(100f, 0f, 0f));
            var turret = level.Turret = turretGo.AddComponent<TurrelController>();
            // FieldOfView is read, not added, so it must already be on the object once
            // TurrelController has been added.
            var fieldOfView = turretGo.GetComponent<FieldOfView>();
            // A 20-unit radius covers the Turret job's player 10 units ahead and 3 units away, but
            // not at the origin 100 units off.
            fieldOfView.ViewRadius = 20f;
            fieldOfView.ViewAngle = 120f;
            turret.Type = TurrelType.FirstType;
            turret.MaxLifePoints = 100f;
            turret.AttackDelay = 0.5f;
            turret.AttackPoints = 5f;

            turret.TurelModel = Child(turretGo, "TurelModel", Vector3.zero);
            turret.BrokenTurelModel = Child(turretGo, "BrokenTurelModel", Vector3.zero);
            // Only the intact model starts active. The Turret job prints both models' activeSelf
            // after the turret is destroyed.
            turret.BrokenTurelModel.SetActive(false);
            turret.Explosion = Child(turretGo, "Explosion", Vector3.zero).AddComponent<ParticleSystem>();
            // The gun is 1 up. The muzzle sits 0.5 along the gun's local z, and both fire particle
            // systems hang on the muzzle.
            turret.Gun = Child(turretGo, "Gun", new Vector3(0f, 1f, 0f));
            turret.FireEffect = Child(turret.Gun, "Muzzle", new Vector3(0f, 0f, 0.5f));
            turret.Fire1 = Child(turret.FireEffect, "Fire1", Vector3.zero).AddComponent<ParticleSystem>();
            turret.Fire2 = Child(turret.FireEffect, "Fire2", Vector3.zero).AddComponent<ParticleSystem>();
        }

        //------------------------------------------------------------------------------------------------------------------
        /// <summary>
        /// Walls carry two placers for further walls and add-on placers on their faces; the old
        /// window and door walls had six add-on places.
        /// </summary>
        private static void RegisterPrefabs()
        {
            // The three wall variants get the same placer layout, differing only in how many
            // add-on placers they carry.
            foreach (var wallName in new[] { "wood_wall", "wood_wall_window", "wood_wall_door" })
            {
                var wall = Prefab(wallName);
                var construction = wall.AddComponent<ConstructionObject>();
                for (var i = 0; i < 2; i++)
                {
                    // Placer0 sits 3 units up, which is where the Constructions job puts the upper
                    // wall. Placer1 sits 5 units to the side. Both accept only walls and point
                    // back at this wall's ConstructionObject.
                    var placer = Child(wall, "Placer" + i, i == 0 ? new Vector3(0f, 3f, 0f) : new Vector3(5f, 0f, 0f)).AddComponent<ConstructionPartPlacer>();
                    placer.ConnectableObjects = new List<ConstructionObjectType> { ConstructionObjectType.Wall };
                    placer.MainObject = construction;
                }
                // Add-on placers all sit at y 1.5, alternating faces by index: even ones at z
                // +0.1, odd ones at z -0.1. Each has a 5×3 trigger that starts disabled.
                for (var i = 0; i < (wallName == "wood_wall" ? 2 : 6); i++)
                {
                    var customPlacer = Child(wall, "CustomPlacer" + i, new Vector3(0f, 1.5f, i % 2 == 0 ? 0.1f : -0.1f));
                    var placer = customPlacer.AddComponent<ConstructionCustomPartPlacer>();
                    placer.ConnectableCustomObjects = new List<ConstructionCustomType> { ConstructionCustomType.Decoration, ConstructionCustomType.Electric };
                    placer.MainObject = construction;
                    Box(customPlacer, new Vector3(5f, 3f, 0.1f), true).enabled = false;
                }
            }

            AddOnPrefab("wood_shelf");
            // Electric add-ons add their interactive component on top of the
            // ConstructionCustomObject and box that AddOnPrefab gives every add-on.
            var ecu = AddOnPrefab("electric_control_unit").AddComponent<ElectricalControlUnitInteractive>();
            ecu.EcuMeshRenderer = ecu.gameObject.AddComponent<MeshRenderer>();
            AddOnPrefab("electric_switch").AddComponent<ElectricSwitchComponent>();
            var generator = AddOnPrefab("fuel_generator").AddComponent<ElectricGeneratorInteractive>();
            var smoke = Child(generator.gameObject, "Smoke", new Vector3(0f, 0.5f, 0f));
            // The smoke child starts inactive.
            smoke.SetActive(false);
            generator.SmokeParticles = smoke.AddComponent<ParticleSystem>();
            var fuelTank = AddOnPrefab("fuel_tank").AddComponent<FuelTankInteractive>();
            // The tank holds at most 10 cells and starts with 3.
            fuelTank.MaxFuelAmount = 10;
            fuelTank.CurrentFuelCellsAmount = 3;
            AddOnPrefab("electric_lamp").AddComponent<ElectricConsumerComponent>();
        }

        private static GameObject Prefab(string itemName)
        {
            var prefab = new GameObject(itemName);
            // Every prefab is stored under "Constructions/" followed by its item name.
            Resources.Register("Constructions/" + itemName, prefab);
            return prefab;
        }

        private static GameObject AddOnPrefab(string itemName)
        {
            var addOn = Prefab(itemName);
            addOn.AddComponent<ConstructionCustomObject>();
            Box(addOn, new Vector3(0.4f, 0.4f, 0.2f), false);
            return addOn;
        }

        private static GameObject SceneObject(string name, Vector3 position)
        {
            var gameObject = new GameObject(name);
            gameObject.transform.position = position;
            return gameObject;
        }

        private static GameObject Child(GameObject parent, string name, Vector3 localPosition)
        {
            var child = new GameObject(name);
            // Passing false to SetParent keeps the child's local transform, and localPosition is
            // then set relative to the parent.
            child.transform.SetParent(parent.transform, false);
            child.transform.localPosition = localPosition;
            return child;
        }

        /// <summary>
        /// The collider is returned so callers can switch it off right away, as the dummy head and
        /// add-on placers do.
        /// </summary>
        private static BoxCollider Box(GameObject gameObject, Vector3 size, bool isTrigger)
        {
            var box = gameObject.AddComponent<BoxCollider>();
            box.size = size;
            box.isTrigger = isTrigger;
            return box;
        }
    }
}

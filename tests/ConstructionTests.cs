/*
 * Exercises wall building in the Example level harness; each test starts a fresh level with
 * Program.StartLevel and moves time on with Level.Frames. The main test stacks a second wall on a
 * first, hangs a shelf and a lamp on it and toggles construction mode. It then saves every
 * construction as a line of JSON and loads that text into a second level to compare ids, parents,
 * positions, hp and consumers. Finally it breaks the lamp and the upper wall and checks the drops.
 * Other tests cover one-hit add-ons, legacy placer ids and the custom template's overlap check.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Models.FactoryManager;
using Assets.Scripts.Models.Interactive.Electricity.Base;
using Assets.Scripts.Models.Items;
using Assets.Scripts.Models.MapConstructions;
using Assets.Scripts.Models.MultiplayerWorld;
using Assets.Scripts.Models.SaveModels;
using Example;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class ConstructionTests
    {
        [Fact]
        public void WallIsBuiltExtendedSavedLoadedAndBroken()
        {
            var level = Program.StartLevel();
            var manager = level.ConstructionManager;
            var wall = level.BuildWall(new Vector3(-40f, 0f, 0f));
            var upperWall = level.BuildWall(new Vector3(-40f, 3f, 0f));
            // The first part placer found on the lower wall takes the upper wall; once it is used,
            // the placer is hidden and the upper wall is reported as the lower wall's Wall-type
            // occupant.
            var topPlacer = wall.GetComponentsInChildren<ConstructionPartPlacer>()[0];
            wall.Place(upperWall, topPlacer);
            Assert.False(topPlacer.gameObject.activeSelf);
            Assert.Same(upperWall, wall.GetObjectInPlacerType(ConstructionObjectType.Wall));

            // The arguments are host, placer index, item name and world position; the 0.3 depth
            // given in world space is gone from the expected local position, whose z is 0.
            var shelf = level.PlaceAddOn<ConstructionCustomObject>(upperWall, 0, "wood_shelf", new Vector3(-39f, 5f, 0.3f));
            Assert.Equal(new Vector3(1f, 0.5f, 0f), shelf.transform.localPosition);
            var lamp = level.PlaceAddOn<ElectricConsumerComponent>(upperWall, 1, "electric_lamp", new Vector3(-41f, 4f, -0.3f));
            Assert.Contains(lamp, level.ElectricityManager.Consumers);

            wall.EnableConstructionMode(true);
            Assert.Single(wall.GetComponentsInChildren<ConstructionPartPlacer>());
            Assert.All(wall.CustomPlacedObjects.Keys, placer => Assert.True(placer.Collider.enabled));
            wall.EnableConstructionMode(false);
            Assert.Empty(wall.GetComponentsInChildren<ConstructionPartPlacer>());

            // The save text is joined with newlines and split on the same character when loading,
            // so the round trip needs each serialized construction to contain no newline of its
            // own.
            var saveText = string.Join("\n", manager.Constructions.Select(construction => construction.GetSerializedObject().GetSerializedJson().ToString()));
            var loaded = Program.StartLevel();
            loaded.ConstructionManager.LoadConstructions(saveText.Split('\n').Select(json => new ConstructionObjectSaveModel(new JSONObject(json))).ToList());
            loaded.Frames(Level.FrameTime);
            // Loaded objects are new instances, so the upper wall and its parent are matched by
            // common id.
            var loadedUpper = loaded.ConstructionManager.Constructions.Single(construction => construction.GetCommonId() == upperWall.GetCommonId());
            Assert.Equal(wall.GetCommonId(), loadedUpper.Parent.GetCommonId());
            Assert.Equal(new Vector3(-40f, 3f, 0f), loadedUpper.transform.position);
            Assert.Equal(100f, loadedUpper.GetHp());
            // Some placers map to a null list, so the first non-null list is taken as the one
            // holding the shelf.
            var loadedShelf = loadedUpper.CustomPlacedObjects.Values.First(list => list != null)[0];
            Assert.Equal(shelf.GetCommonId(), loadedShelf.GetCommonId());
            Assert.Equal(shelf.transform.position, loadedShelf.transform.position);
            Assert.Single(loaded.ElectricityManager.Consumers);

            var items = WorldObjectsPool.WorldItems.Count;
            // The crowbar hit is checked against the first level, which must drop the lamp from
            // its consumers and add exactly one world item.
            lamp.GetComponent<ConstructionCustomObject>().Hit(ItemBasePool.GetItem("crowbar"), 1f);
            Assert.DoesNotContain(lamp, level.ElectricityManager.Consumers);
            Assert.Equal(items + 1, WorldObjectsPool.WorldItems.Count);

            var hatchet = ItemBasePool.GetItem("metal_hatchet");
            // Five hatchet hits bring the upper wall to 0 hp and it still stands; only the sixth
            // removes it and shows the lower wall's placer again.
            for (var hit = 0; hit < 5; hit++)
            {
                upperWall.Hit(hatchet, 1f);
            }
            Assert.Equal(0f, upperWall.GetHp());
            Assert.Contains(upperWall, manager.Constructions);
            upperWall.Hit(hatchet, 1f);
            Assert.DoesNotContain(upperWall, manager.Constructions);
            Assert.True(topPlacer.gameObject.activeSelf);
            // Skipping the earlier items and the lamp's one drop leaves the wall's drops, which
            // needs WorldItems.Values to keep the order items were added in.
            var dropped = WorldObjectsPool.WorldItems.Values.Skip(items + 1).Select(item => item.ItemHolder.Item.Names[0] + " x" + item.ItemHolder.Amount);
            Assert.Equal(new[] { "wood_plank x2", "wood_plank x6" }, dropped);
        }

        [Fact]
        public void AddOnBreaksAtZeroHp()
        {
            var level = Program.StartLevel();
            var wall = level.BuildWall(new Vector3(-40f, 0f, 0f));
            var shelf = level.PlaceAddOn<ConstructionCustomObject>(wall, 0, "wood_shelf", new Vector3(-39f, 2f, 0f));
            shelf.Hit(ItemBasePool.GetItem("metal_hatchet"), 1f);
            Assert.Empty(wall.CustomPlacedObjects.Values.First(list => list != null));
        }

        [Theory]
        [InlineData("wood_wall", 5, 0, -2.48f, -0.89f)]
        [InlineData("wood_wall", 7, 1, 0f, -0.362f)]
        [InlineData("wood_wall_window", 4, 1, 0f, 0f)]
        [InlineData("wood_wall_door", 2, 3, 0f, 0f)]
        [InlineData("wood_wall_door", 5, 5, 0f, 0f)]
        public void LegacyAddOnsAreMappedToTheirNewPlacers(string wallName, int legacyPlacer, int placer, float x, float y)
        {
            var level = Program.StartLevel();
            var wall = level.ConstructionManager.CreateConstruction((ItemConstruction) ItemBasePool.GetItem(wallName), new Vector3(-40f, 0f, 0f), Vector3.zero);
            // IsLegacy is static, so it is set only around PlaceCustomObjects and cleared in
            // finally, leaving later tests on the current format even if placing throws.
            SceneSaveModel.IsLegacy = true;
            try
            {
                wall.PlaceCustomObjects(new List<CustomConstructionObjectSaveModel> { new CustomConstructionObjectSaveModel { Id = "1", BaseItemName = "wood_shelf", ParentPlacerId = legacyPlacer, Hp = 20f } });
            }
            finally
            {
                SceneSaveModel.IsLegacy = false;
            }
            // Placer indexes follow GetComponentsInChildren order; in the first row, legacy placer
            // 5 on wood_wall maps to custom placer 0, with the shelf at local (-2.48, -0.89, 0).
            var placed = wall.CustomPlacedObjects[wall.GetComponentsInChildren<ConstructionCustomPartPlacer>()[placer]].Single();
            Assert.Equal(placer, placed.IdInParent);
            Assert.Equal(new Vector3(x, y, 0f), placed.transform.localPosition);
        }

        [Fact]
        public void TemplateInstallsOnlyOnceEveryOverlappedAddOnHasLeft()
        {
            var level = Program.StartLevel();
            var wall = level.BuildWall(new Vector3(-40f, 0f, 0f));
            // Shelves at x -40 and -39.8 both overlap the template set between them at -39.9, so
            // moving only the first away still blocks installing.
            var shelf = level.PlaceAddOn<ConstructionCustomObject>(wall, 0, "wood_shelf", new Vector3(-40f, 2f, 0f));
            var secondShelf = level.PlaceAddOn<ConstructionCustomObject>(wall, 0, "wood_shelf", new Vector3(-39.8f, 2f, 0f));
            var template = level.CustomTemplate;
            template.transform.position = new Vector3(-39.9f, 2f, 0f);
            level.Frames(Level.FrameTime);
            Assert.False(template.CanInstall);

            shelf.transform.position = new Vector3(-45f, 2f, 0f);
            level.Frames(Level.FrameTime);
            Assert.False(template.CanInstall);
            secondShelf.transform.position = new Vector3(-45f, 2f, 5f);
            level.Frames(Level.FrameTime);
            Assert.True(template.CanInstall);
        }
    }
}

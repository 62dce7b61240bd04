/*
 * Spawns each construction from its item's prefab, positions and rotates it, initializes it and
 * keeps it in a list until EraseObject removes it. LoadConstructions rebuilds a saved level in two
 * passes. The first pass creates every construction and keys it by its saved Id. The second pass
 * attaches each construction to its parent's placer and then places its custom objects. Initialize
 * must set GameManager before any construction is created.
 */
using System.Collections.Generic;
using Assets.Scripts.Models.FactoryManager;
using Assets.Scripts.Models.Items;
using Assets.Scripts.Models.MapConstructions;
using Assets.Scripts.Utility;
using UnityEngine;

namespace Assets.Scripts.Controllers
{
    /// <summary>
    /// Creates the level's constructions from their items or from saves and keeps them until they
    /// are destroyed.
    /// </summary>
    public class ConstructionManager : MonoBehaviour
    {
        public GameManager                  GameManager { get; private set; }

        /// <summary>
        /// The Constructions property hands out this list itself, not a copy, so changes made
        /// through it change the manager's list.
        /// </summary>
        private readonly List<ConstructionObject> _constructions = new List<ConstructionObject>();

        public IList<ConstructionObject> Constructions
        {
            get { return _constructions; }
        }

        public void Initialize(GameManager gameManager)
        {
            GameManager = gameManager;
        }

        //------------------------------------------------------------------------------------------------------------------
        public ConstructionObject CreateConstruction(ItemConstruction item, Vector3 position, Vector3 rotation, string id = "")
        {
            // The construction is spawned at the origin with identity rotation and unit scale; the
            // next two lines then set its world position and Euler rotation.
            var constructionGo = GameResourcesManager.InstantiateFromReferenceLocal(item.Prefab, gameObject, Vector3.zero, Vector3.one, Quaternion.identity);
            constructionGo.transform.position = position;
            constructionGo.transform.eulerAngles = rotation;

            var construction = constructionGo.GetComponent<ConstructionObject>();
            // Init runs before the construction is listed and receives the saved id when loading.
            construction.Init(this, item, id);
            _constructions.Add(construction);
            return construction;
        }

        public void EraseObject(ConstructionObject construction)
        {
            // Removing a construction that isn't in the list does nothing; List.Remove drops only
            // the first match.
            _constructions.Remove(construction);
        }

        //------------------------------------------------------------------------------------------------------------------
        /// <summary>
        /// Every saved construction is created first, so each child finds its parent's placer
        /// whatever the save order.
        /// </summary>
        public void LoadConstructions(List<ConstructionObjectSaveModel> saveModels)
        {
            // If two saves share an Id, the later one overwrites the earlier entry. Both
            // constructions are still created, but only the last one can be found here.
            var loaded = new Dictionary<string, ConstructionObject>();
            foreach (var saveModel in saveModels)
            {
                var item = ItemBasePool.GetItem(saveModel.BaseItemName) as ItemConstruction;
                var construction = CreateConstruction(item, saveModel.Position, saveModel.Rotation, saveModel.Id);
                // The saved Hp is applied through SetMaxHp after Init has run.
                construction.SetMaxHp(saveModel.Hp);
                loaded[saveModel.Id] = construction;
            }

            foreach (var saveModel in saveModels)
            {
                var construction = loaded[saveModel.Id];
                ConstructionObject parent;
                // Constructions with no ParentId, or whose parent isn't in this save, stay where
                // they were created.
                if (!string.IsNullOrEmpty(saveModel.ParentId) && loaded.TryGetValue(saveModel.ParentId, out parent))
                {
                    parent.Place(construction, saveModel.ParentPlacerId);
                }
                // Custom objects are placed after any parenting, one construction at a time in
                // save order.
                construction.PlaceCustomObjects(saveModel.CustomObjects);
            }
        }
    }
}

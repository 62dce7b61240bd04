/*
 * Models a placed building piece that other pieces and custom attachments connect to, and that
 * handles its own damage, destruction and save data. Init collects the child placers and must run
 * before any placement. Each standard placer holds at most one child ConstructionObject, while
 * each custom placer holds a list of custom pieces. New pieces arrive through Place and
 * PlaceCustomObject, and saved ones through Place by index and PlaceCustomObjects, which also
 * remaps placer ids from legacy saves. ConstructionObjectSaveModel carries the saved state to and
 * from JSON.
 */
using Assets.Scripts.Controllers;
using Assets.Scripts.Controllers.World.Base;
using Assets.Scripts.Controllers.World.Technics;
using Assets.Scripts.Models.Interactive.Electricity.Base;
using Assets.Scripts.Models.Items;
using Assets.Scripts.Models.SaveModels;
using Assets.Scripts.Tools.WorkWithFiles;
using Assets.Scripts.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.Models.MapConstructions {
    public class ConstructionObject : MonoBehaviour, IHitable {
        /// <summary>
        /// Maps each standard placer to the child placed on it; null means the slot is free.
        /// </summary>
        private Dictionary<ConstructionPartPlacer, ConstructionObject> _placedObjects;
        private List<ConstructionPartPlacer> _partPlacers;

        private List<ConstructionCustomPartPlacer> _customPartsPlacers;
        /// <summary>
        /// Each list stays null until the first piece is placed on that custom placer.
        /// </summary>
        public Dictionary<ConstructionCustomPartPlacer, List<ConstructionCustomObject>> CustomPlacedObjects { get; private set; }

        private ConstructionManager _manager;
        private ItemConstruction _item;

        private string _id;
        public ConstructionObject Parent { get; set; }

        private int IdInParent { get; set; }

        private float _maxHp;
        private float _hp;

        /// <summary>
        /// Local offsets for custom pieces from legacy saves of a wood_wall, keyed by the raw
        /// legacy placer id rather than the remapped one.
        /// </summary>
        private Dictionary<int, Vector3> _legacyWoodWallCustomConstructionPositionsMap;

        public ConstructionObject() {
            _legacyWoodWallCustomConstructionPositionsMap = new Dictionary<int, Vector3>();
            _legacyWoodWallCustomConstructionPositionsMap.Add(0, new Vector3(0f, 0.7f)); // Upper top 
            _legacyWoodWallCustomConstructionPositionsMap.Add(1, new Vector3(0f, -0.362f)); // Upper bottom
            _legacyWoodWallCustomConstructionPositionsMap.Add(2, new Vector3(-2.48f, -0.89f)); // Upper left
            _legacyWoodWallCustomConstructionPositionsMap.Add(3, new Vector3(2.47f, -0.89f)); // Upper right
            _legacyWoodWallCustomConstructionPositionsMap.Add(4, new Vector3(2.47f, -0.89f));  // Down right
            _legacyWoodWallCustomConstructionPositionsMap.Add(5, new Vector3(-2.48f, -0.89f));  // Down left
            _legacyWoodWallCustomConstructionPositionsMap.Add(6, new Vector3(0f, -0.362f));  // Down bottom
            _legacyWoodWallCustomConstructionPositionsMap.Add(7, new Vector3(0f, -0.362f));  // Down top
        }

        public void Init(ConstructionManager manager, ItemConstruction item, string id = "") {
            _manager = manager;
            _item = item;

            _placedObjects = new Dictionary<ConstructionPartPlacer, ConstructionObject>();
            // The index in this list is the placer id stored as IdInParent and ParentPlacerId, so
            // saved ids depend on the prefab's child order.
            _partPlacers = new List<ConstructionPartPlacer>(GetComponentsInChildren<ConstructionPartPlacer>());
            foreach (var partPlacer in _partPlacers) {
                _placedObjects[partPlacer] = null;
            }

            CustomPlacedObjects = new Dictionary<ConstructionCustomPartPlacer, List<ConstructionCustomObject>>();
            _customPartsPlacers = new List<ConstructionCustomPartPlacer>(GetComponentsInChildren<ConstructionCustomPartPlacer>());
            foreach (var partPlacer in _customPartsPlacers) {
                CustomPlacedObjects[partPlacer] = null;
            }

            // A saved id is kept; an empty one means a new piece, which gets a generated id.
            _id = string.IsNullOrEmpty(id) ? GenerateId() : id;
            _maxHp = _item.MaxConditionPoints;
            _hp = _maxHp;
        }

        public string GetCommonId() {
            return _id;
        }

        /// <summary>
        /// Returns the first occupied placer that accepts the given type, in dictionary order, or
        /// null when there is none.
        /// </summary>
        public ConstructionObject GetObjectInPlacerType(ConstructionObjectType placerType) {
            foreach (var kvp in _placedObjects) {
                if (kvp.Key.ConnectableObjects.Contains(placerType) && kvp.Value != null) {
                    return kvp.Value;
                }
            }
            return null;
        }

        /// <summary>
        /// An occupied placer makes the call do nothing. On success the child records this object
        /// and the placer's index, and the placer is hidden so it cannot be picked again.
        /// </summary>
        public virtual void Place(ConstructionObject placingObject, ConstructionPartPlacer placer) {
            if (_placedObjects[placer] == null) {
                _placedObjects[placer] = placingObject;
                placingObject.Parent = this;
                placingObject.IdInParent = _partPlacers.IndexOf(placer);
                placer.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Used when loading: the saved index selects the placer, so an index past the end of the
        /// list throws.
        /// </summary>
        public virtual void Place(ConstructionObject placingObject, int partPlacerId) {
            ConstructionPartPlacer placer = _partPlacers[partPlacerId];
            Place(placingObject, placer);
        }

        /// <summary>
        /// Spawns a new custom piece under the placer at the hit point, gives it a fresh id and
        /// adds it to the placer's list. If the item names an electric part type, the part is set
        /// up at once.
        /// </summary>
        public virtual void PlaceCustomObject(ItemConstructionCustom customItem, ConstructionCustomPartPlacer placer, Vector3? hitPoint) {
            GameObject constructionGo = GameResourcesManager.InstantiateFromReferenceLocal(customItem.Prefab, placer.gameObject, Vector3.zero, Vector3.one, Quaternion.identity);
            if (hitPoint != null) {
                Vector3 point = (Vector3)hitPoint;
                // Converts the world hit point to placer space and drops its depth, so a local hit
                // of (1.2, 0.5, 0.03) puts the piece at (1.2, 0.5, 0) on the placer plane.
                Vector3 localPoint = placer.transform.worldToLocalMatrix.MultiplyPoint3x4(point);
                constructionGo.transform.localPosition = new Vector3(localPoint.x, localPoint.y, 0f);
            } else {
                constructionGo.transform.localPosition = Vector3.zero;
            }

            ConstructionCustomObject customObject = constructionGo.GetComponent<ConstructionCustomObject>();
            customObject.Parent = this;
            // Parent and IdInParent are set before Init; Init gets no id here and so generates
            // one.
            customObject.IdInParent = _customPartsPlacers.IndexOf(placer);
            customObject.Init(_manager, customItem);

            SetCustomObjectToPlacer(placer, customObject);

            if (!string.IsNullOrEmpty(customItem.ElectricPartType)) {
                InitElectricPart(customItem, constructionGo);
            }
        }

        private void SetCustomObjectToPlacer(ConstructionCustomPartPlacer placer, ConstructionCustomObject customObject)
        {
            // Creates the list on first use, since Init leaves each entry null.
            List<ConstructionCustomObject> objectsOnPlacer = CustomPlacedObjects[placer];
            if (objectsOnPlacer == null) objectsOnPlacer = new List<ConstructionCustomObject>();
            objectsOnPlacer.Add(customObject);
            CustomPlacedObjects[placer] = objectsOnPlacer;
        }

        private void InitElectricPart(ItemBase item, GameObject constructionGo)
        {
            var electricityPart = constructionGo.GetComponent<ElectricitySystemPart>();
            electricityPart.SetPartTypeByItem(item);
            electricityPart.Init(_manager.GameManager, item);
            electricityPart.gameObject.Initialize(_manager.GameManager);
        }

        /// <summary>
        /// Rebuilds saved custom pieces. Electric parts are not set up here; instead they are
        /// queued with the ElectricityManager together with their save model.
        /// </summary>
        public virtual void PlaceCustomObjects(List<CustomConstructionObjectSaveModel> customConstructionSaveModels) {
            foreach (CustomConstructionObjectSaveModel saveModel in customConstructionSaveModels) {
                // Legacy saves use the old placer numbering, which is remapped to the current
                // placer index.
                ConstructionCustomPartPlacer placer = SceneSaveModel.IsLegacy ? _customPartsPlacers[MapLegacyPlacerId(saveModel.ParentPlacerId)] : _customPartsPlacers[saveModel.ParentPlacerId];

                ItemConstructionCustom customItem = FactoryManager.ItemBasePool.GetItem(saveModel.BaseItemName) as ItemConstructionCustom;
                GameObject constructionGo = GameResourcesManager.InstantiateFromReferenceLocal(customItem.Prefab, placer.gameObject, Vector3.zero, Vector3.one, Quaternion.identity);
                if(SceneSaveModel.IsLegacy) {
                    // Legacy wood walls look up the offset by the raw legacy id, and other legacy
                    // pieces sit at the placer origin; current saves use the stored local x and y
                    // with depth forced to 0.
                    constructionGo.transform.localPosition = _item.Names.Contains("wood_wall") ? _legacyWoodWallCustomConstructionPositionsMap[saveModel.ParentPlacerId] : Vector3.zero;
                } else {
                    constructionGo.transform.localPosition = new Vector3(saveModel.LocalPosition.x,saveModel.LocalPosition.y, 0f);
                }
                constructionGo.transform.localEulerAngles = saveModel.Rotation;

                ConstructionCustomObject customObject = constructionGo.GetComponent<ConstructionCustomObject>();
                customObject.Parent = this;
                customObject.IdInParent = SceneSaveModel.IsLegacy ? MapLegacyPlacerId(saveModel.ParentPlacerId) : saveModel.ParentPlacerId;
                // The saved id is reused, and SetMaxHp then replaces the full health set by Init
                // with the saved health.
                customObject.Init(_manager, customItem, saveModel.Id);
                customObject.SetMaxHp(saveModel.Hp);

                SetCustomObjectToPlacer(placer, customObject);

                if (saveModel.ElectricPartSaveModel != null) {
                    _manager.GameManager.LevelManager.ElectricityManager.AddObjectToInit(new ElectriciPartInitStruct {
                        Item = customItem,
                        ElectricitySystemPartGo = constructionGo.GetComponent<ElectricitySystemPart>(),
                        SaveModel = saveModel.ElectricPartSaveModel
                    });
                }
            }
        }

        /// <summary>
        /// Remaps legacy placer ids by wall kind. On a wood_wall, ids 0, 4, 5 and 6 become 0, and
        /// 1, 2, 3 and 7 become 1. On a wood_wall_window, 1 becomes 2, 2 becomes 4, 3 becomes 5 and
        /// 4 becomes 1. On a wood_wall_door, 1 becomes 4, 2 becomes 3, 3 becomes 2 and 4 becomes 1.
        /// Any other id or item is returned unchanged, so 0 on a window wall stays 0.
        /// </summary>
        private int MapLegacyPlacerId(int parentPlacerId) {
            if (_item.Names.Contains("wood_wall")) {
                switch (parentPlacerId) {
                    case 0:
                    case 4:
                    case 5:
                    case 6:
                        return 0;
                    case 1:
                    case 2:
                    case 3:
                    case 7:
                        return 1;
                }
            } else if(_item.Names.Contains("wood_wall_window")) {
                switch(parentPlacerId) {
                    case 1:
                        return 2;
                    case 2:
                        return 4;
                    case 3:
                        return 5;
                    case 4:
                        return 1;
                }
            } else if(_item.Names.Contains("wood_wall_door")) {
                switch(parentPlacerId) {
                    case 1:
                        return 4;
                    case 2:
                        return 3;
                    case 3:
                        return 2;
                    case 4:
                        return 1;
                }
            }
            return parentPlacerId;
        }

        private string GenerateId() {
            // Appends a random 0 to 999 to the UTC tick count as text, so two ids made in the same
            // tick differ only if their rolls differ.
            return DateTime.UtcNow.Ticks + UnityEngine.Random.Range(0, 1000).ToString();
        }

        /// <summary>
        /// Shows each placer that held the destroyed child again, so it can be built on in
        /// construction mode.
        /// </summary>
        public void ChildWasDestroyed(ConstructionObject child) {
            if (_placedObjects.ContainsValue(child)) {
                foreach (var kvp in _placedObjects) {
                    if (kvp.Value == child) {
                        kvp.Key.gameObject.SetActive(true);
                    }
                }
            }
        }

        /// <summary>
        /// Removes the piece from whichever custom placer list holds it; the piece calls this
        /// itself before it is destroyed.
        /// </summary>
        public void CustomChildWasDestroyed(ConstructionCustomObject child) {
            foreach (List<ConstructionCustomObject> customObjects in CustomPlacedObjects.Values) {
                if(customObjects != null && customObjects.Contains(child)) {
                    customObjects.Remove(child);
                }
            }
        }

        public ConstructionObjectSaveModel GetSerializedObject() {
            ConstructionObjectSaveModel saveModel = new ConstructionObjectSaveModel();

            // Unlike custom pieces, the structure saves its world position and rotation.
            saveModel.Position = transform.position;
            saveModel.Rotation = transform.eulerAngles;
            saveModel.Id = _id;
            saveModel.BaseItemName = _item.Names[0];
            saveModel.ParentId = Parent == null ? string.Empty : Parent.GetCommonId();
            saveModel.ParentPlacerId = Parent == null ? 0 : IdInParent;
            saveModel.Hp = GetHp();

            // Custom pieces from all placers are flattened into one list, and each keeps its
            // placer index in ParentPlacerId for reloading.
            saveModel.CustomObjects = new List<CustomConstructionObjectSaveModel>();
            foreach (var kvp in CustomPlacedObjects) {
                if (kvp.Value != null) {
                    foreach (ConstructionCustomObject customObject in kvp.Value) {
                        saveModel.CustomObjects.Add(customObject.GetSerializedObject());
                    }
                }
            }

            return saveModel;
        }

        /// <summary>
        /// In construction mode only free standard placers are shown, while custom placer colliders
        /// are switched on whatever they hold, since a custom placer can carry several pieces.
        /// </summary>
        public void EnableConstructionMode(bool enable) {
            foreach (var kvp in _placedObjects) {
                kvp.Key.gameObject.SetActive(kvp.Value == null && enable);
            }
            foreach (var kvp in CustomPlacedObjects) {
                kvp.Key.Collider.enabled = enable;
            }
        }

        /// <summary>
        /// Order matters. First the parent reactivates its placer, then the custom pieces are
        /// destroyed, each returning its own ingredients. After that the manager forgets this
        /// object, and finally this object's ingredients are spawned and its GameObject is
        /// destroyed.
        /// </summary>
        private void DestroyConstructionObject() {
            if (Parent != null) {
                Parent.ChildWasDestroyed(this);
            }

            DestroyCustomObjects();
            _manager.EraseObject(this);
            SpawnCraftIngredients();
            Destroy(gameObject);
        }

        private void SpawnCraftIngredients() {
            _manager.GameManager.LevelManager.Player.CreateWorldObjectFromRecipe(_item);
        }

        private void DestroyCustomObjects() {
            foreach (var customObjects in CustomPlacedObjects.Values) {
                if (customObjects == null) continue;
                // Iterates over a copy because DestroyCustomObject calls CustomChildWasDestroyed,
                // which removes the piece from this same list.
                foreach (var construction in customObjects.ToArray()) {
                    construction.DestroyCustomObject();
                }
            }
        }

        public void Hit(ItemBase item, float damage)
        {
            // Health falls by the item's DamagePoints, and a crowbar sets it to -1. Destruction
            // needs health below zero, so health of exactly 0 survives here, unlike custom pieces.
            _hp -= item.DamagePoints;
            if (item.Names.Contains("crowbar"))
            {
                _hp = -1f;
            }

            if (_hp < 0)
            {
                DestroyConstructionObject();
            }
        }

        public MaterialType GetMaterialType() {
            // Any first name containing "wood" counts as wood; everything else is treated as
            // stone.
            if (_item.Names[0].Contains("wood"))
            {
                return MaterialType.Wood;
            }
            return MaterialType.Stone;
        }

        /// <summary>
        /// Sets current health, not _maxHp.
        /// </summary>
        public void SetMaxHp(float hp) {
            _hp = hp;
        }

        public float GetHp()
        {
            return _hp;
        }

        public float GetMaxHp() {
            return _maxHp;
        }

        public bool NeedShowDamage()
        {
            return true;
        }
    }

    /// <summary>
    /// Plain save record for a ConstructionObject, read from and written to JSON under the same
    /// field names.
    /// </summary>
    public class ConstructionObjectSaveModel {
        public string Id;
        public string BaseItemName;
        public string ParentId;
        public int ParentPlacerId;
        public float Hp;
        public Vector3 Position;
        public Vector3 Rotation;
        public List<CustomConstructionObjectSaveModel> CustomObjects;

        public ConstructionObjectSaveModel(JSONObject jsonObject) {
            BaseItemName = jsonObject["BaseItemName"].str;
            Id = jsonObject["Id"].str;
            ParentId = jsonObject["ParentId"].str;
            ParentPlacerId = (int)jsonObject["ParentPlacerId"].n;
            // Saves without an Hp field load with 0.
            Hp = jsonObject.HasField("Hp") ? jsonObject["Hp"].n : 0f;

            Position = jsonObject.GetVector3Field("Position");
            Rotation = jsonObject.GetVector3Field("Rotation");

            CustomObjects = new List<CustomConstructionObjectSaveModel>();
            if (jsonObject.HasField("CustomObjects")) {
                foreach (JSONObject o in jsonObject.GetField("CustomObjects").list) {
                    CustomObjects.Add(new CustomConstructionObjectSaveModel(o));
                }
            }
        }

        /// <summary>
        /// Same as the other constructor, but passes legacyNode on to each custom piece's save
        /// model.
        /// </summary>
        public ConstructionObjectSaveModel(JSONObject jsonObject, JSONObject legacyNode)
        {
            BaseItemName = jsonObject["BaseItemName"].str;
            Id = jsonObject["Id"].str;
            ParentId = jsonObject["ParentId"].str;
            ParentPlacerId = (int)jsonObject["ParentPlacerId"].n;
            Hp = jsonObject.HasField("Hp") ? jsonObject["Hp"].n : 0f;

            Position = jsonObject.GetVector3Field("Position");
            Rotation = jsonObject.GetVector3Field("Rotation");

            CustomObjects = new List<CustomConstructionObjectSaveModel>();
            if (jsonObject.HasField("CustomObjects"))
            {
                foreach (JSONObject o in jsonObject.GetField("CustomObjects").list)
                {
                    CustomObjects.Add(new CustomConstructionObjectSaveModel(o, legacyNode));
                }
            }
        }

        /// <summary>
        /// Used when saving from the scene. CustomObjects starts null and must be assigned before
        /// GetSerializedJson, which iterates over it.
        /// </summary>
        public ConstructionObjectSaveModel() {
        }

        public JSONObject GetSerializedJson() {
            JSONObject constructionObject = new JSONObject();

            constructionObject.AddField("BaseItemName", BaseItemName);
            constructionObject.AddField("Id", Id);
            constructionObject.AddField("ParentId", ParentId);
            constructionObject.AddField("ParentPlacerId", ParentPlacerId);
            constructionObject.AddField("Hp", Hp);

            constructionObject.AddVector3(Position, "Position");
            constructionObject.AddVector3(Rotation, "Rotation");

            // The array is always written, even when empty, while the reader also accepts a save
            // that lacks it.
            JSONObject customObjects = new JSONObject(JSONObject.Type.ARRAY);
            foreach (CustomConstructionObjectSaveModel customObject in CustomObjects) {
                customObjects.Add(customObject.GetSerializedJson());
            }
            constructionObject.AddField("CustomObjects", customObjects);

            return constructionObject;
        }
    }
}

/*
 * Represents a custom piece attached to a placer on a ConstructionObject, with its own id, health
 * and save data. The parent ConstructionObject creates it, sets Parent and IdInParent, and then
 * calls Init; when loading, SetMaxHp afterwards restores the saved health. When its health runs
 * out it tells the parent to drop it from its lists, spawns the recipe's ingredients through the
 * player and destroys its GameObject.
 */
using Assets.Scripts.Controllers;
using Assets.Scripts.Controllers.World.Base;
using Assets.Scripts.Models.Interactive.Electricity.Base;
using Assets.Scripts.Models.Items;
using System;
using UnityEngine;

namespace Assets.Scripts.Models.MapConstructions {
    public class ConstructionCustomObject : MonoBehaviour, IHitable {
        private ConstructionManager _manager;
        private ItemConstructionCustom _item;

        private string _id;

        private float _maxHp;
        private float _hp;

        public ConstructionObject Parent { get; set; }

        public int IdInParent { get; set; }

        /// <summary>
        /// An empty id means a new piece, which gets a generated id; a saved id is kept so the
        /// piece keeps the same id after reloading.
        /// </summary>
        public void Init(ConstructionManager manager, ItemConstructionCustom item, string id = "") {
            _manager = manager;
            _item = item;

            _id = string.IsNullOrEmpty(id) ? GenerateId() : id;
            _maxHp = _item.MaxConditionPoints;
            _hp = _maxHp;
        }

        public string GetCommonId() {
            return _id;
        }

        public ItemConstructionCustom GetItem() {
            return _item;
        }

        private string GenerateId() {
            // Appends a random 0 to 999 to the current UTC tick count as text, so ticks 1000 with
            // a roll of 42 give "100042".
            return DateTime.UtcNow.Ticks + UnityEngine.Random.Range(0, 1000).ToString();
        }

        public CustomConstructionObjectSaveModel GetSerializedObject() {
            CustomConstructionObjectSaveModel saveModel = new CustomConstructionObjectSaveModel();

            saveModel.Id = _id;
            saveModel.BaseItemName = _item.Names[0];
            // Position and rotation are stored relative to the placer the piece sits under,
            // matching how PlaceCustomObjects restores them.
            saveModel.LocalPosition = transform.localPosition;
            saveModel.Rotation = transform.localEulerAngles;
            saveModel.ParentId = Parent == null ? string.Empty : Parent.GetCommonId();
            saveModel.ParentPlacerId = Parent == null ? 0 : IdInParent;
            saveModel.Hp = GetHp();
            
            ElectricitySystemPart electricityPart = GetComponent<ElectricitySystemPart>();
            if(electricityPart != null) {
                saveModel.ElectricPartSaveModel = electricityPart.GetModel();
            }
            
            return saveModel;
        }

        public void DestroyCustomObject() {
            // The parent is told first so its lists no longer hold this piece once it is
            // destroyed.
            if(Parent != null) {
                Parent.CustomChildWasDestroyed(this);
            }
            SpawnCraftIngredients();
            Destroy(gameObject);
        }

        private void SpawnCraftIngredients() {
            _manager.GameManager.LevelManager.Player.CreateWorldObjectFromRecipe(_item);
        }

        public void Hit(ItemBase item, float damage)
        {
            // Health falls by the item's DamagePoints, and a crowbar forces it to -1, so a crowbar
            // always destroys the piece; health of exactly zero also destroys it here.
            _hp -= item.DamagePoints;
            if (item.Names.Contains("crowbar"))
            {
                _hp = -1f;
            }

            if (_hp <= 0)
            {
                DestroyCustomObject();
            }
        }

        public MaterialType GetMaterialType() {
            return MaterialType.Wood;
        }

        /// <summary>
        /// Sets current health, not _maxHp; loading uses it to restore the saved value.
        /// </summary>
        public void SetMaxHp(float hp) {
            _hp = hp;
        }

        public float GetMaxHp() {
            return _maxHp;
        }
        
        public float GetHp() {
            return _hp;
        }

        public bool NeedShowDamage()
        {
            return true;
        }
    }
}

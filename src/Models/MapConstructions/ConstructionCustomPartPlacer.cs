/*
 * Marks a spot on a ConstructionObject where custom pieces of the listed types may be attached;
 * its BoxCollider is cached on Awake so the owner can toggle it in construction mode.
 */
using Assets.Scripts.Controllers;
using Assets.Scripts.Controllers.World;
using Assets.Scripts.Models.Items;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Models.MapConstructions {
    public class ConstructionCustomPartPlacer : MonoBehaviour {
        public List<ConstructionCustomType> ConnectableCustomObjects;
        public ConstructionObject MainObject;

        public BoxCollider Collider { get; set; }

        private void Awake() {
            Collider = GetComponent<BoxCollider>();
        }
    }
}

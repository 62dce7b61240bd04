/*
 * Marks a spot on a ConstructionObject where one piece of the listed types can be placed.
 */
using Assets.Scripts.Models.Items;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Models.MapConstructions {
    public class ConstructionPartPlacer : MonoBehaviour {

        public List<ConstructionObjectType> ConnectableObjects;
        public ConstructionObject MainObject;
    }
}

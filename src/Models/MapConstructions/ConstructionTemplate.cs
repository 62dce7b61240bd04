/*
 * Tags a construction preview with the piece type it represents.
 */
using Assets.Scripts.Models.Items;
using UnityEngine;

namespace Assets.Scripts.Models.MapConstructions {
    public class ConstructionTemplate : MonoBehaviour {
        public ConstructionObjectType PartType;
    }
}

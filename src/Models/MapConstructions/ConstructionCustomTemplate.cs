/*
 * Tracks whether a custom piece preview overlaps custom pieces that are already installed. Each
 * non-trigger collider carrying a ConstructionCustomObject raises a counter on entry and blocks
 * installing. CanInstall turns true again only when the count returns to zero on an exit.
 */
using Assets.Scripts.Controllers;
using Assets.Scripts.Models.Items;
using UnityEngine;

namespace Assets.Scripts.Models.MapConstructions {
    public class ConstructionCustomTemplate : MonoBehaviour {
        public ConstructionCustomType PartType;
        public bool CanInstall;

        private int _counter;

        private void Start()
        {
            CanInstall = true;
            _counter = 0;
        }

        private void OnTriggerEnter(Collider other)
        {
            // Trigger colliders are ignored, so only solid colliders are counted.
            if(other.isTrigger)
            {
                return;
            }
            ConstructionCustomObject customConstruction = other.GetComponent<ConstructionCustomObject>();
            if (customConstruction != null)
            {
                _counter++;
                CanInstall = false;
            }
        }

        private void OnTriggerExit(Collider other)
        {
            if(other.isTrigger)
            {
                return;
            }
            ConstructionCustomObject customConstruction = other.GetComponent<ConstructionCustomObject>();
            if (customConstruction != null)
            {
                _counter--;
                if (_counter == 0)
                {
                    CanInstall = true;
                }
            }
        }
    }
}

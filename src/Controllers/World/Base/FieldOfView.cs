/*
 * Rebuilds DetectedTargetsList from scratch each frame, so it holds only the players found in the
 * latest Update.
 */
using System.Collections.Generic;
using Assets.Scripts.Controllers.Characters.PlayerControllers;
using UnityEngine;

namespace Assets.Scripts.Controllers.World.Base
{
    /// <summary>
    /// Every frame lists the players within ViewRadius and within half of ViewAngle of forward.
    /// </summary>
    public class FieldOfView : MonoBehaviour
    {
        public float                        ViewRadius;
        public float                        ViewAngle;

        public List<Transform>              DetectedTargetsList = new List<Transform>();

        private void Update()
        {
            DetectedTargetsList.Clear();
            foreach (var targetCollider in Physics.OverlapSphere(transform.position, ViewRadius))
            {
                // Colliders without a PlayerViewController on the same object are ignored.
                if (targetCollider.GetComponent<PlayerViewController>() == null)
                {
                    continue;
                }
                var target = targetCollider.transform;
                // The angle is measured from forward to the target and the comparison is strict.
                // With ViewAngle 90, a target 44 degrees off forward is kept, while one exactly 45
                // degrees off is not.
                if (Vector3.Angle(transform.forward, target.position - transform.position) < ViewAngle / 2)
                {
                    DetectedTargetsList.Add(target);
                }
            }
        }
    }
}

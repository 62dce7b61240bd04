// Stand-in for UnityEngine's physics: colliders, raycasts and overlap queries on axis-aligned boxes (the engine is not available here).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool isTrigger { get; set; }

        public bool enabled { get; set; } = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }

        public Vector3 size { get; set; } = Vector3.one;

        /// <summary>
        /// Bounds use only the world position, ignoring the rotation and scale that Unity applies
        /// to a box collider.
        /// </summary>
        internal Vector3 Min => transform.position + center - size / 2f;

        internal Vector3 Max => transform.position + center + size / 2f;

        internal bool Overlaps(BoxCollider other)
        {
            Vector3 aMin = Min, aMax = Max, bMin = other.Min, bMax = other.Max;
            return aMin.x <= bMax.x && bMin.x <= aMax.x
                && aMin.y <= bMax.y && bMin.y <= aMax.y
                && aMin.z <= bMax.z && bMin.z <= aMax.z;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }

        public float distance { get; set; }

        public Collider collider { get; set; }

        public Transform transform => collider?.transform;
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
        {
            hit = default;
            var best = float.MaxValue;
            // Only box colliders can be hit here; Unity tests every collider shape.
            foreach (var box in EngineLoop.LiveBoxes())
            {
                var entry = Entry(ray, box.Min, box.Max);
                if (entry >= 0f && entry <= maxDistance && entry < best)
                {
                    best = entry;
                    hit = new RaycastHit { point = ray.origin + ray.direction * entry, distance = entry, collider = box };
                }
            }
            return hit.collider != null;
        }

        private static float Entry(Ray ray, Vector3 min, Vector3 max)
        {
            var near = float.NegativeInfinity;
            var far = float.PositiveInfinity;
            foreach (var (o, d, lo, hi) in new[] { (ray.origin.x, ray.direction.x, min.x, max.x), (ray.origin.y, ray.direction.y, min.y, max.y), (ray.origin.z, ray.direction.z, min.z, max.z) })
            {
                if (Math.Abs(d) < 1e-12f)
                {
                    if (o < lo || o > hi)
                    {
                        return -1f;
                    }
                    continue;
                }
                near = Math.Max(near, Math.Min((lo - o) / d, (hi - o) / d));
                far = Math.Min(far, Math.Max((lo - o) / d, (hi - o) / d));
            }
            return near <= far ? near : -1f;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius)
        {
            var found = new List<Collider>();
            foreach (var box in EngineLoop.LiveBoxes())
            {
                Vector3 min = box.Min, max = box.Max;
                var closest = new Vector3(
                    Mathf.Clamp(position.x, min.x, max.x),
                    Mathf.Clamp(position.y, min.y, max.y),
                    Mathf.Clamp(position.z, min.z, max.z));
                if ((closest - position).sqrMagnitude <= radius * radius)
                {
                    found.Add(box);
                }
            }
            return found.ToArray();
        }
    }
}

// Stand-in for Unity's physics queries: Physics.Raycast against BoxCollider components (world-space
// boxes of the collider's transform), honouring the layer mask and the trigger rule. No simulation.
using System;
using System.Linq;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal = 0, Ignore = 1, Collide = 2 }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        /// <summary>
        /// Only colliders whose type overrides this can be hit by Physics.Raycast in this stub.
        /// Here the base class always reports a miss, unlike Unity, where every collider shape is
        /// tested.
        /// </summary>
        internal virtual bool Intersect(Ray ray, out float distance) { distance = 0; return false; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        /// <summary>Slab test in the box's own space.</summary>
        internal override bool Intersect(Ray ray, out float distance)
        {
            distance = 0;
            Vector3 o = transform.InverseTransformPoint(ray.origin) - center;
            Vector3 d = transform.InverseTransformPoint(ray.origin + ray.direction) - center - o;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                float half = size[i] * 0.5f;
                if (Math.Abs(d[i]) < 1e-9f)
                {
                    if (o[i] < -half || o[i] > half) return false;
                    continue;
                }
                float t1 = (-half - o[i]) / d[i], t2 = (half - o[i]) / d[i];
                tmin = Math.Max(tmin, Math.Min(t1, t2));
                tmax = Math.Min(tmax, Math.Max(t1, t2));
            }
            // A ray that starts inside the box gets tmin below zero and is reported as a hit at
            // distance zero in this stub. Unity's raycasts do not report a collider that contains
            // the ray's origin.
            if (tmax < Math.Max(tmin, 0)) return false;
            distance = Math.Max(tmin, 0);
            return true;
        }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Transform transform => collider?.transform;
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;
        public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);
        public static bool queriesHitTriggers { get; set; } = true;

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            hitInfo = default;
            var ray = new Ray(origin, direction);
            bool triggers = queryTriggerInteraction == QueryTriggerInteraction.Collide ||
                            queryTriggerInteraction == QueryTriggerInteraction.UseGlobal && queriesHitTriggers;
            float best = float.PositiveInfinity;
            foreach (var c in Object.FindObjectsOfType<Collider>())
            {
                if (!c.enabled || (c.isTrigger && !triggers) || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                if (c.Intersect(ray, out float dist) && dist <= maxDistance && dist < best)
                {
                    best = dist;
                    hitInfo = new RaycastHit { collider = c, distance = dist, point = ray.GetPoint(dist) };
                }
            }
            return hitInfo.collider != null;
        }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
            Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
            Raycast(origin, direction, out _, maxDistance, layerMask);
    }
}

// Stand-in for UnityEngine (Unity 4 API): Physics queries and trigger messages. Raycasts hit the boxes of enabled
// colliders nearest first; once per fixed step OnTriggerEnter/Stay/Exit(Collider) go to both objects of each pair
// where a trigger collider's world bounds start to, keep on or stop overlapping another enabled collider's.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public float distance;
        public Vector2 textureCoord;
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            return Raycast(ray, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask = DefaultRaycastLayers)
        {
            var hits = RaycastAll(ray, distance, layerMask);
            hitInfo = hits.Length > 0 ? hits[0] : default(RaycastHit);
            return hits.Length > 0;
        }

        public static bool Raycast(Ray ray, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return RaycastAll(ray, distance, layerMask).Length > 0;
        }

        public static RaycastHit[] RaycastAll(Ray ray, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = new List<RaycastHit>();
            foreach (var c in LiveColliders())
            {
                RaycastHit hit;
                if ((layerMask & (1 << c.gameObject.layer)) != 0 && HitBox(c, ray, out hit) && hit.distance <= distance)
                    hits.Add(hit);
            }
            // Unity leaves the order of RaycastAll's results undefined; this stub sorts them by
            // distance, so Raycast can take element 0 as the nearest hit.
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }

        static List<Collider> LiveColliders()
        {
            var list = new List<Collider>();
            foreach (Collider c in Object.FindObjectsOfType(typeof(Collider)))
                if (c.Live)
                    list.Add(c);
            return list;
        }

        /// <summary>Ray against the collider's box in its local space (slab test); the ray must start outside.</summary>
        static bool HitBox(Collider c, Ray ray, out RaycastHit hit)
        {
            hit = default(RaycastHit);
            var w2l = c.transform.worldToLocalMatrix;
            Vector3 lo = w2l.MultiplyPoint(ray.origin), ld = w2l.MultiplyPoint(ray.origin + ray.direction) - lo;
            var box = c.LocalBox;
            Vector3 min = box.min, max = box.max;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            for (int k = 0; k < 3; k++)
            {
                if (System.Math.Abs(ld[k]) < 1e-9f)
                {
                    if (lo[k] < min[k] || lo[k] > max[k])
                        return false;
                    continue;
                }
                float t1 = (min[k] - lo[k]) / ld[k], t2 = (max[k] - lo[k]) / ld[k];
                tmin = System.Math.Max(tmin, System.Math.Min(t1, t2));
                tmax = System.Math.Min(tmax, System.Math.Max(t1, t2));
            }
            if (tmax < tmin || tmin < 0)
                return false;
            var lp = lo + ld * tmin;
            var size = box.size;
            hit.collider = c;
            hit.point = ray.origin + ray.direction * tmin;
            hit.distance = (hit.point - ray.origin).magnitude;
            // Filled here for any collider from where the local hit point lies across the box's x
            // and y, so a hit at the box center gives (0.5, 0.5); Unity gives Vector2.zero unless
            // the collider is a MeshCollider.
            hit.textureCoord = new Vector2(size.x > 0 ? (lp.x - min[0]) / size.x : 0, size.y > 0 ? (lp.y - min[1]) / size.y : 0);
            return true;
        }

        static List<(Collider, Collider)> s_touching = new List<(Collider, Collider)>();

        /// <summary>Trigger checks of one fixed step (called by the engine loop after FixedUpdate).</summary>
        internal static void FixedStep()
        {
            var live = LiveColliders();
            var bounds = live.ConvertAll(c => c.bounds);
            var now = new List<(Collider, Collider)>();
            for (int i = 0; i < live.Count; i++)
                for (int j = i + 1; j < live.Count; j++)
                    if ((live[i].isTrigger || live[j].isTrigger) && live[i].gameObject != live[j].gameObject
                        && bounds[i].Intersects(bounds[j]))
                        now.Add((live[i], live[j]));
            var before = s_touching;
            var was = new HashSet<(Collider, Collider)>(before);
            var isNow = new HashSet<(Collider, Collider)>(now);
            s_touching = now;
            foreach (var pair in now)
                Send(was.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter", pair);
            foreach (var pair in before)
                if (!isNow.Contains(pair))
                    Send("OnTriggerExit", pair);
        }

        static void Send(string message, (Collider, Collider) pair)
        {
            if (pair.Item1 != null && pair.Item2 != null)
            {
                pair.Item1.gameObject.SendMessage(message, pair.Item2, SendMessageOptions.DontRequireReceiver);
                pair.Item2.gameObject.SendMessage(message, pair.Item1, SendMessageOptions.DontRequireReceiver);
            }
        }

#pragma warning disable CA2255
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Hook()
        {
            EngineHost.FixedStepHooks += FixedStep;
            EngineHost.ResetHooks += () => s_touching.Clear();
        }
    }
}

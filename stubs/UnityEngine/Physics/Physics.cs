// Stand-in for Unity (Physics, RaycastHit, LayerMask, QueryTriggerInteraction): casts test the bounds of the
// active, enabled colliders in the scene, and triggers report the colliders that overlap them; nothing is simulated.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
        /// <summary>
        /// Always the collider's own transform; Unity gives the transform of the attached rigidbody
        /// when there is one.
        /// </summary>
        public Transform transform => collider != null ? collider.transform : null;
    }

    [Serializable]
    public struct LayerMask
    {
        // The layers of the game's project settings that src names (Unity's built-in ones first).
        private static readonly Dictionary<int, string> Layers = new Dictionary<int, string>
        {
            [0] = "Default", [1] = "TransparentFX", [2] = "Ignore Raycast", [4] = "Water", [5] = "UI",
            [9] = "Item", [10] = "Foundation", [11] = "DropContainer", [12] = "Marker", [18] = "Enemy", [19] = "Station",
        };

        // The JSON of a mask is {"m_Mask": bits}.
        [SerializeField] private int m_Mask;

        public int value
        {
            get => m_Mask;
            set => m_Mask = value;
        }

        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int mask) => new LayerMask { m_Mask = mask };

        /// <summary>
        /// Looks the name up in the fixed Layers table rather than in the project's settings; a
        /// name not in the table gives -1, as an undefined layer does in Unity.
        /// </summary>
        public static int NameToLayer(string layerName)
        {
            foreach (var pair in Layers)
                if (pair.Value == layerName) return pair.Key;
            return -1;
        }

        public static int GetMask(params string[] layerNames)
        {
            var mask = 0;
            foreach (var n in layerNames)
            {
                var layer = NameToLayer(n);
                if (layer >= 0) mask |= 1 << layer;
            }
            return mask;
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        public const int AllLayers = -1;
        public static bool queriesHitTriggers { get; set; } = true;

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) =>
            Raycast(new Ray(origin, direction), out _, maxDistance, layerMask);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask, queryTriggerInteraction);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            SphereCast(ray, 0f, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Cast(ray, 0f, maxDistance, layerMask, queryTriggerInteraction).ToArray();

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            SphereCast(new Ray(origin, direction), radius, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);

        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            hitInfo = Cast(ray, radius, maxDistance, layerMask, queryTriggerInteraction).OrderBy(h => h.distance).FirstOrDefault();
            return hitInfo.collider != null;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Colliders(layerMask, queryTriggerInteraction).Where(c => c.bounds.SqrDistance(position) <= radius * radius).ToArray();

        /// <summary>Every collider that a sphere of the radius, moved along the ray, touches (its bounds grown by the radius).</summary>
        private static IEnumerable<RaycastHit> Cast(Ray ray, float radius, float maxDistance, int layerMask, QueryTriggerInteraction query)
        {
            foreach (var c in Colliders(layerMask, query))
            {
                var b = c.bounds;
                b.extents += Vector3.one * radius;
                if (!b.IntersectRay(ray, out var distance) || distance > maxDistance) continue;
                var point = c.bounds.ClosestPoint(ray.GetPoint(distance));
                yield return new RaycastHit { collider = c, distance = distance, point = point };
            }
        }

        private static HashSet<(Collider Trigger, Collider Other)> _touching = new HashSet<(Collider, Collider)>();

        /// <summary>Once a frame, before Update: OnTriggerEnter/Stay/Exit(Collider) go to the objects of each trigger
        /// collider and of each collider whose bounds overlap it (no rigidbody is needed here).</summary>
        internal static void SendTriggers()
        {
            var all = Colliders(AllLayers, QueryTriggerInteraction.Collide).ToArray();
            var now = new HashSet<(Collider, Collider)>();
            foreach (var trigger in all.Where(c => c.isTrigger))
                foreach (var other in all)
                    if (other.gameObject != trigger.gameObject && trigger.bounds.Intersects(other.bounds)) now.Add((trigger, other));
            var before = _touching;
            _touching = now;
            foreach (var (trigger, other) in now)
                Send(trigger, other, before.Contains((trigger, other)) ? "OnTriggerStay" : "OnTriggerEnter");
            foreach (var (trigger, other) in before)
                if (!now.Contains((trigger, other)) && trigger && other) Send(trigger, other, "OnTriggerExit");
        }

        private static void Send(Collider trigger, Collider other, string message)
        {
            if (!trigger || !other) return;
            EngineLoop.Send(trigger.gameObject, message, other);
            if (!trigger || !other) return;
            EngineLoop.Send(other.gameObject, message, trigger);
        }

        internal static void Reset() => _touching.Clear();

        internal static IEnumerable<Collider> Colliders(int layerMask, QueryTriggerInteraction query)
        {
            var triggers = query == QueryTriggerInteraction.Collide || query == QueryTriggerInteraction.UseGlobal && queriesHitTriggers;
            return Object.FindObjectsOfType<Collider>()
                .Where(c => c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0 && (triggers || !c.isTrigger));
        }
    }
}

// Stand-in for Unity (Collider, BoxCollider, CapsuleCollider, CharacterController, Collision): shapes with world
// bounds from their transform, no simulation. Shape values are serialized, so Instantiate copies them.
using System;

namespace UnityEngine
{
    /// <summary>
    /// A collider's bounds turn its local box by the transform's rotation and scale, then take the
    /// axis-aligned box around the result. With no simulation, only CharacterController.Move looks
    /// at other colliders.
    /// </summary>
    [Flags]
    public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

    public class Collider : Component
    {
        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private bool m_IsTrigger;

        public bool enabled
        {
            get => m_Enabled;
            set => m_Enabled = value;
        }

        public bool isTrigger
        {
            get => m_IsTrigger;
            set => m_IsTrigger = value;
        }

        /// <summary>The world-space axis-aligned box around the shape.</summary>
        public Bounds bounds
        {
            get
            {
                var t = transform;
                var half = Vector3.Scale(LocalSize * 0.5f, t.lossyScale);
                var r = t.rotation;
                Vector3 ax = r * new Vector3(half.x, 0f, 0f), ay = r * new Vector3(0f, half.y, 0f), az = r * new Vector3(0f, 0f, half.z);
                var extents = new Vector3(
                    Mathf.Abs(ax.x) + Mathf.Abs(ay.x) + Mathf.Abs(az.x),
                    Mathf.Abs(ax.y) + Mathf.Abs(ay.y) + Mathf.Abs(az.y),
                    Mathf.Abs(ax.z) + Mathf.Abs(ay.z) + Mathf.Abs(az.z));
                return new Bounds(t.TransformPoint(LocalCenter), extents * 2f);
            }
        }

        public Vector3 ClosestPointOnBounds(Vector3 position) => bounds.ClosestPoint(position);

        internal virtual Vector3 LocalCenter => Vector3.zero;
        internal virtual Vector3 LocalSize => Vector3.zero;
    }

    public class BoxCollider : Collider
    {
        [SerializeField] private Vector3 m_Center;
        [SerializeField] private Vector3 m_Size = Vector3.one;

        public Vector3 center
        {
            get => m_Center;
            set => m_Center = value;
        }

        public Vector3 size
        {
            get => m_Size;
            set => m_Size = value;
        }

        internal override Vector3 LocalCenter => m_Center;
        internal override Vector3 LocalSize => m_Size;
    }

    public class CapsuleCollider : Collider
    {
        [SerializeField] private Vector3 m_Center;
        [SerializeField] private float m_Radius = 0.5f;
        [SerializeField] private float m_Height = 2f;

        public Vector3 center
        {
            get => m_Center;
            set => m_Center = value;
        }

        public float radius
        {
            get => m_Radius;
            set => m_Radius = value;
        }

        public float height
        {
            get => m_Height;
            set => m_Height = value;
        }

        internal override Vector3 LocalCenter => m_Center;

        /// <summary>Upright (along Y), as the game's capsules stand.</summary>
        internal override Vector3 LocalSize => new Vector3(m_Radius * 2f, Mathf.Max(m_Height, m_Radius * 2f), m_Radius * 2f);
    }

    /// <summary>An upright capsule of radius 0.5 and height 2 around the transform.</summary>
    public class CharacterController : Collider
    {
        public Vector3 velocity { get; private set; }

        internal override Vector3 LocalSize => new Vector3(1f, 2f, 1f);

        /// <summary>Moves the transform by the motion; a downward move stops on the top of a solid collider below.</summary>
        public CollisionFlags Move(Vector3 motion)
        {
            // Unity's CharacterController also stops on walls and ceilings and slides along
            // slopes. Here only a downward move is tested, against the tops of other colliders'
            // boxes, so Sides and Above are never set. For example, a move of -0.5 over a box top
            // 0.2 below gives a distance of about 0.201, so the move shrinks to -0.2.
            var flags = CollisionFlags.None;
            var start = transform.position;
            if (motion.y < 0f)
            {
                var b = bounds;
                var ray = new Ray(new Vector3(b.center.x + motion.x, b.min.y + 1e-3f, b.center.z + motion.z), Vector3.down);
                foreach (var c in Physics.Colliders(Physics.DefaultRaycastLayers, QueryTriggerInteraction.Ignore))
                {
                    if (c == this || !c.bounds.IntersectRay(ray, out var distance) || distance > 1e-3f - motion.y) continue;
                    motion.y = -Mathf.Max(0f, distance - 1e-3f);
                    flags |= CollisionFlags.Below;
                }
            }
            transform.position = start + motion;
            velocity = Time.deltaTime > 0f ? motion / Time.deltaTime : Vector3.zero;
            return flags;
        }
    }

    public class Collision
    {
        public Collider collider { get; set; }
    }
}

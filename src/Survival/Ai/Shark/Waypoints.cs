/*
 * The points are computed, not stored. GetPoint spreads _count of them evenly on a circle of
 * _radius in the XZ plane around the origin, and GetNextPoint moves a wrapping cursor through
 * them.
 */
using UnityEngine;

namespace Survival.Ai.Shark
{
    /// <summary>The shark's patrol: points on a circle around the raft, whose radius follows the raft's size.</summary>
    public class Waypoints : MonoBehaviour
    {
        [SerializeField] private int _count = 8;
        [SerializeField] private float _radius = 6f;
        private int _current;

        public int Length => _count;

        public Vector3 GetPoint(int index)
        {
            // With 8 points, index 2 gives an angle of π/2, so the point is (0, 0, radius); index
            // 10 wraps to 2.
            var angle = 2f * Mathf.PI * (index % _count) / _count;
            return new Vector3(Mathf.Cos(angle) * _radius, 0f, Mathf.Sin(angle) * _radius);
        }

        public Vector3 GetCurrentPoint() => GetPoint(_current);

        public Vector3 GetNextPoint()
        {
            _current = (_current + 1) % _count;
            return GetPoint(_current);
        }

        public void SetSizeArea(float radius)
        {
            _radius = radius;
        }
    }
}

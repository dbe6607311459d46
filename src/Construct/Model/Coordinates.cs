using System;
using UnityEngine;

namespace Construct.Model
{
    /// <summary>The building grid: floor slots of Size world units, centred on whole multiples of Size (odd grid
    /// X and Y, the world's origin at grid 15), edges between them on the half steps, storeys of Height.</summary>
    public class Coordinates
    {
        [Serializable]
        public class Settings
        {
            public float Size = 1f;
            public float Height = 2f;
            /// <summary>How near an edge (a part of Size) a point must be to mean the edge, not the slot.</summary>
            public float Edge = 0.2f;
        }

        private const int Origin = 15;

        private readonly Settings _settings;

        public Coordinates(Settings settings)
        {
            _settings = settings;
        }

        public Location ToGrid(Vector3 position)
        {
            return new Location(
                Origin + Mathf.RoundToInt(position.x * 2f / _settings.Size),
                Origin + Mathf.RoundToInt(position.z * 2f / _settings.Size),
                Mathf.RoundToInt(position.y / _settings.Height));
        }

        /// <summary>The place a point aims at: the middle of its floor slot, or the edge it is near, on its storey.</summary>
        public Vector3 ToPosition(Vector3 hit)
        {
            var size = _settings.Size;
            var half = size / 2f;
            var x = Mathf.Round(hit.x / size) * size;
            var z = Mathf.Round(hit.z / size) * size;
            var dx = hit.x - x;
            var dz = hit.z - z;
            var edge = half - _settings.Edge * size;

            if (Mathf.Abs(dx) >= Mathf.Abs(dz))
            {
                if (Mathf.Abs(dx) > edge)
                {
                    x += Mathf.Sign(dx) * half;
                }
            }
            else if (Mathf.Abs(dz) > edge)
            {
                z += Mathf.Sign(dz) * half;
            }

            return new Vector3(x, Mathf.Round(hit.y / _settings.Height) * _settings.Height, z);
        }

        /// <summary>Edges that run along the world's Z axis are turned a quarter.</summary>
        public Quaternion Orientation(Location grid)
        {
            return (grid.X & 1) == 0 && (grid.Y & 1) == 1 ? Quaternion.Euler(0f, 90f, 0f) : Quaternion.identity;
        }

        public bool IsWall(Location grid)
        {
            return ((grid.X ^ grid.Y) & 1) == 1;
        }

        public bool IsPlatform(Location grid)
        {
            return (grid.X & 1) == 1 && (grid.Y & 1) == 1;
        }
    }
}

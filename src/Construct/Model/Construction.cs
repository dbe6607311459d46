using System;
using UnityEngine;

namespace Construct.Model
{
    /// <summary>A kind of construction the player can build: its prefab, where it stands and what carries it.</summary>
    [Serializable]
    public class Construction
    {
        public string Uid;
        public GameObject Prefab;
        public float Scale = 1f;
        public Air Placement;
        public SectionType SectionType;
        public SectionType SupprotType;

        /// <summary>The section this construction would be at the grid place, turned by the angle.</summary>
        public Section GetSection(Location grid, int angle)
        {
            return new Section
            {
                Uid = string.Empty,
                Element = Uid,
                X = grid.X,
                Y = grid.Y,
                Z = grid.Z,
                Orientation = Placement,
                Angle = angle
            };
        }
    }
}

using System;
using UnityEngine;

namespace Construct.Model
{
    /// <summary>One built construction of the raft as saved: its element, grid place, position and turn.
    /// Floor slots lie on odd X and Y of the grid; an edge between two of them has one even coordinate.</summary>
    [Serializable]
    public class Section
    {
        public string Uid;
        public string Element;
        public int X;
        public int Y;
        public int Z;
        public Vector3 Position;
        public Air Orientation;
        public float Angle;

        public Section()
        {
        }

        public Section(Location location, Air placement, string element, Vector3 position, Quaternion rotation)
        {
            X = location.X;
            Y = location.Y;
            Z = location.Z;
            Orientation = placement;
            Element = element;
            Position = position;
            Angle = rotation.eulerAngles.y;
            GenerateGuid();
        }

        public void GenerateGuid()
        {
            Uid = Guid.NewGuid().ToString();
        }

        /// <summary>What a floor carries: the floors beside it, the walls on its edges and what stands in its middle.</summary>
        public SectionChild[] Ground()
        {
            return new[]
            {
                Child(2, 0, 0, Air.Ground), Child(-2, 0, 0, Air.Ground), Child(0, 2, 0, Air.Ground), Child(0, -2, 0, Air.Ground),
                Child(1, 0, 0, Air.Wall), Child(-1, 0, 0, Air.Wall), Child(0, 1, 0, Air.Wall), Child(0, -1, 0, Air.Wall),
                Child(0, 0, 0, Air.Center)
            };
        }

        /// <summary>What a wall carries: the wall on top of it and the floors of the next storey on both its sides.</summary>
        public SectionChild[] Wall()
        {
            var side = Sides(1);
            return new[] { Child(0, 0, 1, Air.Wall), side[0], side[1] };
        }

        /// <summary>Nothing rests on what stands in the middle of a floor.</summary>
        public SectionChild[] Center()
        {
            return new SectionChild[0];
        }

        /// <summary>The floors that can carry a floor: those beside it.</summary>
        public SectionChild[] SupportGround()
        {
            return new[] { Child(2, 0, 0, Air.Ground), Child(-2, 0, 0, Air.Ground), Child(0, 2, 0, Air.Ground), Child(0, -2, 0, Air.Ground) };
        }

        /// <summary>What can carry a wall: the floors on both its sides and the wall under it.</summary>
        public SectionChild[] SupportWall()
        {
            var side = Sides(0);
            return new[] { side[0], side[1], Child(0, 0, -1, Air.Wall) };
        }

        /// <summary>What can carry what stands in the middle of a floor: that floor.</summary>
        public SectionChild[] SupportBarrle()
        {
            return new[] { Child(0, 0, 0, Air.Ground) };
        }

        /// <summary>What can carry a floor of an upper storey: the walls under its edges and the floors beside it.</summary>
        public SectionChild[] SupportAir()
        {
            return new[]
            {
                Child(1, 0, -1, Air.Wall), Child(-1, 0, -1, Air.Wall), Child(0, 1, -1, Air.Wall), Child(0, -1, -1, Air.Wall),
                Child(2, 0, 0, Air.Ground), Child(-2, 0, 0, Air.Ground), Child(0, 2, 0, Air.Ground), Child(0, -2, 0, Air.Ground)
            };
        }

        // The floor slots on both sides of a wall (an even X: the wall runs along Y), dz storeys up.
        private SectionChild[] Sides(int dz)
        {
            return (X & 1) == 0
                ? new[] { Child(1, 0, dz, Air.Ground), Child(-1, 0, dz, Air.Ground) }
                : new[] { Child(0, 1, dz, Air.Ground), Child(0, -1, dz, Air.Ground) };
        }

        private SectionChild Child(int dx, int dy, int dz, Air orientation)
        {
            return new SectionChild(X + dx, Y + dy, Z + dz, orientation);
        }
    }
}

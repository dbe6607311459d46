using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Construct.Model
{
    /// <summary>The sections of the raft by grid place: what is taken, and what carries what.</summary>
    public class Building
    {
        private readonly Coordinates _coordinates;
        private readonly Dictionary<string, Section> _sections = new Dictionary<string, Section>();

        public Building(Coordinates coordinates)
        {
            _coordinates = coordinates;
        }

        public void Add(Section section)
        {
            _sections[section.Uid] = section;
        }

        public void Remove(Section section)
        {
            _sections.Remove(section.Uid);
        }

        public bool IsEmpty(Vector3 position, Air placement)
        {
            var grid = _coordinates.ToGrid(position);
            return IsEmpty(new SectionChild(grid.X, grid.Y, grid.Z, placement), out _);
        }

        public bool IsEmpty(SectionChild child, out Section result)
        {
            result = _sections.Values.FirstOrDefault(child.CompareTo);
            return result == null;
        }

        public Section[] GetSectionsByAir(Air place)
        {
            return _sections.Values.Where(s => s.Orientation == place).ToArray();
        }

        /// <summary>Whether a floor is there to hold the place: beside a floor slot, on either side of an edge, or
        /// under the middle of a slot.</summary>
        public bool IsGroundConnected(Location grid, Air placement)
        {
            var probe = new Section { X = grid.X, Y = grid.Y, Z = grid.Z, Orientation = placement };
            SectionChild[] places;
            switch (placement)
            {
                case Air.Center:
                    places = probe.SupportBarrle();
                    break;
                case Air.Wall:
                    places = probe.SupportWall().Where(p => p.Orientation == Air.Ground).ToArray();
                    break;
                default:
                    places = probe.SupportGround();
                    break;
            }

            return places.Any(p => !IsEmpty(p, out _));
        }
    }
}

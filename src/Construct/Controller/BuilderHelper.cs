using System.Linq;
using Construct.Model;
using UnityEngine;

namespace Construct.Controller
{
    /// <summary>What the enemies ask about the raft: where they can climb on.</summary>
    public class BuilderHelper
    {
        private readonly Building _building;
        private readonly Coordinates _coordinates;

        public BuilderHelper(Building building, Coordinates coordinates)
        {
            _building = building;
            _coordinates = coordinates;
        }

        /// <summary>Whether a wall stands on an edge of the floor slot at the position.</summary>
        public bool HasWall(Vector3 position)
        {
            var grid = _coordinates.ToGrid(position);
            var floor = new Section { X = grid.X, Y = grid.Y, Z = grid.Z, Orientation = Air.Ground };
            return floor.Ground().Any(place => place.Orientation == Air.Wall && !_building.IsEmpty(place, out _));
        }
    }
}

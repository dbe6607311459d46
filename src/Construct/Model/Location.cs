using System;

namespace Construct.Model
{
    /// <summary>A point of the building grid: X and Y across the sea (two grid steps a floor slot), Z the storey.</summary>
    [Serializable]
    public class Location
    {
        public int X;
        public int Y;
        public int Z;

        public Location(int x, int y, int z)
        {
            X = x;
            Y = y;
            Z = z;
        }
    }
}

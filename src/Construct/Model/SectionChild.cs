namespace Construct.Model
{
    /// <summary>A neighbouring place of a section: a grid point and what stands there.</summary>
    public class SectionChild
    {
        public int X;
        public int Y;
        public int Z;
        public Air Orientation;

        public SectionChild(int x, int y, int z, Air orientation)
        {
            X = x;
            Y = y;
            Z = z;
            Orientation = orientation;
        }

        /// <summary>Whether the section stands in this place.</summary>
        public bool CompareTo(Section section)
        {
            return section.X == X && section.Y == Y && section.Z == Z && section.Orientation == Orientation;
        }
    }
}

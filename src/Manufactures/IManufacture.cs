using Containers.Models;
using Survival.Models;

namespace Manufactures
{
    /// <summary>What a station makes over time: its recipe, cells, progress and the time it has left.</summary>
    public interface IManufacture
    {
        StationRecipe Recipe { get; set; }
        Cell[] Input { get; set; }
        Cell[] Output { get; set; }
        LongEntry Progress { get; set; }
        /// <summary>
        /// Seconds left in the current cycle: Duration 60 with Progress 15 gives 45.
        /// </summary>
        long Estimaged { get; }
        float Percentage { get; }
        int Duration { get; }

        /// <summary>Lets the seconds pass; returns how many of them went into making.</summary>
        int Execute(int delta);

        /// <summary>
        /// Zeroes the progress of the current cycle.
        /// </summary>
        void Reset();

        bool RecipeIsActual();
    }
}

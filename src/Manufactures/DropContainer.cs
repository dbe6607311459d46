/*
 * A plain data holder with the same recipe, cell and progress properties as the manufactures but
 * no behaviour; its timing values can only be set inside the class.
 */
using UnityEngine;
using Containers.Models;
using Survival.Models;
using Things.Models;

namespace Manufactures
{
    public class DropContainer
    {
        public StationRecipe Recipe { get; set; }
        public Cell[] Input { get; set; }
        public Cell[] Output { get; set; }
        public LongEntry Progress { get; set; }
        public long Estimaged { get; private set; }
        public float Percentage { get; private set; }
        public int Duration { get; private set; }
    }
}

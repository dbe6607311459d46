/*
 * Pairs a drop container with a placement slot, which starts at -1.
 */
using System;
using Survival.Components;

namespace DefaultNamespace.Survival.Islands
{
    [Serializable]
    public class DropContainersForIsland
    {
        public DropContainerComponent Container;
        public int Place = -1;
    }
}

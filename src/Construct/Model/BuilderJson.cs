using System;
using System.Collections.Generic;

namespace Construct.Model
{
    /// <summary>The builder's save: every section of the raft.</summary>
    [Serializable]
    public class BuilderJson
    {
        /// <summary>
        /// Starts empty, so a new save has a list to add sections to instead of null.
        /// </summary>
        public List<Section> Sections = new List<Section>();
    }
}

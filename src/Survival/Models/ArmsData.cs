/*
 * A tools asset with a Get method that looks up a tool by name.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Survival.Models
{
    [CreateAssetMenu(menuName="Survival/ArmsData", fileName="ArmsData")]
    public partial class ArmsData : ScriptableObject
    {
        public List<Tools> List = new List<Tools>();

        public Tools Get(string name)
        {
            // Single throws when no tool, or more than one tool, has the name.
            return List.Single(x => x.Name == name);
        }
    }
}

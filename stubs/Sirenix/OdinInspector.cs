// Stand-in for Odin Inspector (Sirenix.OdinInspector): its inspector attributes, as plain attributes.
using System;

namespace Sirenix.OdinInspector
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class FoldoutGroupAttribute : Attribute
    {
        public string GroupName;

        public FoldoutGroupAttribute(string groupName)
        {
            GroupName = groupName;
        }
    }
}

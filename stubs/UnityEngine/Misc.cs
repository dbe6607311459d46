// Stand-in for Unity (UnityEngine.Logger, UnityEngine.Serialization, UnityEngine.Rendering): the few names src
// refers to without using them at run time.
using System;

namespace UnityEngine
{
    public class Logger { }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class FormerlySerializedAsAttribute : Attribute
    {
        public FormerlySerializedAsAttribute(string oldName) { }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}

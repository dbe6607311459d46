// Stand-in for Unity (AndroidJavaClass): no device; every static call is recorded.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AndroidJavaClass
    {
        /// <summary>Every call made on any Java class: "class.method" and its arguments.</summary>
        public static readonly List<(string Method, object[] Args)> Calls = new List<(string, object[])>();

        private readonly string _className;

        public AndroidJavaClass(string className) { _className = className; }

        public void CallStatic(string methodName, params object[] args) => Calls.Add(($"{_className}.{methodName}", args));
    }
}

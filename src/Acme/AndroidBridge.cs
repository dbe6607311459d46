using System;
using UnityEngine;

namespace Acme
{
    /// <summary>Calls into a Java class of the game's Android plugins; a failing call is logged, not thrown.</summary>
    public class AndroidBridge
    {
        private readonly AndroidJavaClass _class;

        public AndroidBridge(AndroidJavaClass javaClass)
        {
            _class = javaClass;
        }

        public void InvokeStatic(string method, params object[] args)
        {
            try
            {
                _class.CallStatic(method, args);
            }
            catch (Exception e)
            {
                Debug.LogError($"[AndroidBridge] {method}: {e.Message}");
            }
        }
    }
}

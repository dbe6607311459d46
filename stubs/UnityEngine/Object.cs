// Stand-in for Unity (UnityEngine.Object): a plain engine without graphics, physics or sound.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Each object gets its identity from a static counter that only grows, and a destroyed object
    /// tests equal to null through the Destroyed flag. Instantiate passes every overload to
    /// Serialized.Clone; only the position-and-rotation overloads add a final true. The searches
    /// walk the hierarchies of EngineLoop.Roots in order, so FindObjectOfType returns the first
    /// match met there.
    /// </summary>
    public class Object
    {
        private static int _nextId;
        private readonly int _id = ++_nextId;
        internal bool Destroyed;
        private string _name;

        public virtual string name
        {
            get => _name ?? GetType().Name;
            set => _name = value;
        }

        public int GetInstanceID() => _id;

        public override int GetHashCode() => _id;

        public override bool Equals(object other) => other is Object o ? this == o : other == null && !this;

        public override string ToString() => $"{name} ({GetType().Name})";

        private static bool IsNull(Object o) => o is null || o.Destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => !IsNull(o);

        public static T Instantiate<T>(T original) where T : Object => (T)Serialized.Clone(original, null, false, default, default);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, false);

        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object =>
            (T)Serialized.Clone(original, parent, instantiateInWorldSpace, default, default);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            (T)Serialized.Clone(original, null, true, position, rotation, true);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object =>
            (T)Serialized.Clone(original, parent, true, position, rotation, true);

        public static Object Instantiate(Object original) => Serialized.Clone(original, null, false, default, default);

        public static Object Instantiate(Object original, Transform parent) => Serialized.Clone(original, parent, false, default, default);

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) =>
            Serialized.Clone(original, null, true, position, rotation, true);

        public static void Destroy(Object obj) => Destroy(obj, 0f);

        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            if (t > 0f) EngineLoop.After(t, () => Destroy(obj));
            else EngineLoop.DestroyLater(obj);
        }

        public static void DestroyImmediate(Object obj) => EngineLoop.DestroyNow(obj);

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            // Unity warns and keeps nothing when this is called on a child, since it works only
            // for root objects or their components; here a child makes its whole root persistent.
            if (go != null) go.transform.root.gameObject.Persistent = true;
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        public static T FindObjectOfType<T>(bool includeInactive) where T : Object => FindObjectsOfType<T>(includeInactive).FirstOrDefault();

        public static Object FindObjectOfType(Type type) => FindObjectsOfType(type).FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType<T>(false);

        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object =>
            Find(typeof(T), includeInactive).Cast<T>().ToArray();

        public static Object[] FindObjectsOfType(Type type) => Find(type, false).ToArray();

        private static IEnumerable<Object> Find(Type type, bool includeInactive)
        {
            foreach (var root in EngineLoop.Roots.ToArray())
            {
                if (typeof(GameObject) == type)
                {
                    foreach (var t in root.GetComponentsInChildren<Transform>(includeInactive)) yield return t.gameObject;
                    continue;
                }
                foreach (var c in root.GetComponentsInChildren(type, includeInactive)) yield return c;
            }
        }
    }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Class)] public class CreateAssetMenuAttribute : Attribute { public string menuName; public string fileName; public int order; }
    [AttributeUsage(AttributeTargets.Class)] public class DefaultExecutionOrder : Attribute { public int order; public DefaultExecutionOrder(int order) { this.order = order; } }
    [AttributeUsage(AttributeTargets.Method)] public class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }

    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }
}

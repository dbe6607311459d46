// Stand-in for Unity (UnityEngine.GameObject): hierarchy, active state, tags, layers and components.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> Components = new List<Component>();
        private bool _activeSelf = true;
        internal bool Persistent;
        // A prefab or other asset: it lives outside every scene and never wakes.
        internal bool IsAsset;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, false) { }

        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (var type in components) AddComponent(type);
        }

        internal GameObject(string name, bool asset)
        {
            this.name = name;
            IsAsset = asset;
            // Every object starts with a RectTransform here; Unity gives a plain Transform unless
            // the object is made for UI.
            var t = new RectTransform();
            t.Attach(this);
            Components.Add(t);
            if (!asset) EngineLoop.AddRoot(this);
        }

        public Transform transform => (Transform)Components[0];
        public GameObject gameObject => this;
        /// <summary>
        /// Any string is taken as a tag here; Unity throws when the tag is not defined in the
        /// project.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        /// <summary>
        /// Always the active scene, whichever scene the object was made in; Unity reports the scene
        /// the object belongs to.
        /// </summary>
        public Scene scene => SceneManager.GetActiveScene();
        public bool activeSelf => _activeSelf;

        internal bool InScene => !transform.root.gameObject.IsAsset && !Destroyed;

        public bool activeInHierarchy
        {
            get
            {
                if (!InScene) return false;
                for (var t = transform; t != null; t = t.parent)
                    if (!t.gameObject._activeSelf) return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            var before = activeInHierarchy;
            _activeSelf = value;
            if (before != activeInHierarchy) EngineLoop.ActivationChanged(this);
        }

        public bool CompareTag(string value) => tag == value;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type) => AddComponent(type, 0);

        /// <summary>Adds the component; before its unset references get placeholders, `serialized` may set its fields
        /// (a prefab's data).</summary>
        internal Component AddComponent(Type type, int depth, Action<Component> serialized = null)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return transform;
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (req.m_Type0 != null && GetComponent(req.m_Type0) == null) AddComponent(req.m_Type0);
            var component = (Component)Activator.CreateInstance(type, true);
            component.Attach(this);
            Components.Add(component);
            serialized?.Invoke(component);
            Serialized.FillDefaults(component, depth);
            EngineLoop.ComponentAdded(component);
            return component;
        }

        internal void AddClonedComponent(Component component)
        {
            component.Attach(this);
            Components.Add(component);
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type) => Components.FirstOrDefault(c => !c.Destroyed && type.IsInstanceOfType(c));

        public Component GetComponent(string type) => Components.FirstOrDefault(c => !c.Destroyed && c.GetType().Name == type);

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null && !component.Equals(null);
        }

        public T[] GetComponents<T>() => GetComponents(typeof(T)).Cast<T>().ToArray();

        public Component[] GetComponents(Type type) => Components.Where(c => !c.Destroyed && type.IsInstanceOfType(c)).ToArray();

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public Component GetComponentInChildren(Type type, bool includeInactive = false) => GetComponentsInChildren(type, includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive) => GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();

        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            var result = new List<Component>();
            Collect(this, type, includeInactive, result);
            return result.ToArray();
        }

        private static void Collect(GameObject go, Type type, bool includeInactive, List<Component> result)
        {
            if (!includeInactive && !go._activeSelf) return;
            result.AddRange(go.GetComponents(type));
            foreach (var child in go.transform.Children.ToArray()) Collect(child.gameObject, type, includeInactive, result);
        }

        public T GetComponentInParent<T>() => GetComponentsInParent<T>().FirstOrDefault();

        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var result = new List<T>();
            for (var t = transform; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy || !InScene)
                    result.AddRange(t.gameObject.GetComponents<T>());
            return result.ToArray();
        }

        public void SendMessage(string methodName, object value = null) => EngineLoop.Send(this, methodName, value);

        /// <summary>
        /// Matches the whole name only; Unity also accepts a path through the hierarchy such as
        /// "Parent/Child".
        /// </summary>
        public static GameObject Find(string name) =>
            FindObjectsOfType<Transform>().Select(t => t.gameObject).FirstOrDefault(g => g.name == name);

        /// <summary>
        /// A tag the project does not define simply gives an empty array here, while Unity throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            FindObjectsOfType<Transform>().Select(t => t.gameObject).Where(g => g.tag == tag).ToArray();
    }
}

// Stand-in for Unity (Component, Behaviour, MonoBehaviour, ScriptableObject) with the engine's life cycle.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        private GameObject _gameObject;

        internal void Attach(GameObject go) => _gameObject = go;

        public GameObject gameObject => _gameObject;
        public Transform transform => _gameObject?.transform;

        public override string name
        {
            get => _gameObject != null ? _gameObject.name : base.name;
            set { if (_gameObject != null) _gameObject.name = value; else base.name = value; }
        }

        public string tag
        {
            get => _gameObject.tag;
            set => _gameObject.tag = value;
        }

        public bool CompareTag(string value) => _gameObject.CompareTag(value);

        public T GetComponent<T>() => _gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => _gameObject.GetComponent(type);
        public bool TryGetComponent<T>(out T component) => _gameObject.TryGetComponent(out component);
        public T[] GetComponents<T>() => _gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>() => _gameObject.GetComponentInChildren<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => _gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => _gameObject.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => _gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => _gameObject.GetComponentInParent<T>();
        public T[] GetComponentsInParent<T>(bool includeInactive = false) => _gameObject.GetComponentsInParent<T>(includeInactive);
        public void SendMessage(string methodName, object value = null) => _gameObject.SendMessage(methodName, value);
    }

    public class Behaviour : Component
    {
        private bool _enabled = true;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                EngineLoop.EnabledChanged(this);
            }
        }

        internal void SetEnabledQuietly(bool value) => _enabled = value;

        public bool isActiveAndEnabled => _enabled && gameObject != null && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool Awoken;
        internal bool Started;
        internal bool OnEnableCalled;
        internal readonly List<Coroutine> Coroutines = new List<Coroutine>();

        // Serialized references of an installer point at prefabs, not at children of the scene.
        protected internal virtual bool SerializedReferencesArePrefabs => false;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // This throws whenever isActiveAndEnabled is false, which includes a disabled
            // behaviour on an active object. Unity starts the coroutine in that case, and for an
            // inactive object it logs this message as an error instead of throwing.
            if (!isActiveAndEnabled)
                throw new InvalidOperationException($"Coroutine couldn't be started because the game object '{name}' is inactive!");
            var coroutine = new Coroutine(this, routine);
            Coroutines.Add(coroutine);
            coroutine.MoveNext();
            return coroutine;
        }

        public Coroutine StartCoroutine(string methodName)
        {
            var method = GetType().GetMethod(methodName, EngineLoop.AnyInstance);
            return StartCoroutine((IEnumerator)method.Invoke(this, null));
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine == null) return;
            routine.Stop();
            Coroutines.Remove(routine);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (var c in Coroutines.ToArray())
                if (c.Routine == routine) StopCoroutine(c);
        }

        /// <summary>
        /// Stops coroutines started by either overload, matched by the iterator's method name.
        /// Unity's string overload stops only coroutines started with StartCoroutine(string).
        /// </summary>
        public void StopCoroutine(string methodName)
        {
            foreach (var c in Coroutines.ToArray())
                if (c.MethodName == methodName) StopCoroutine(c);
        }

        public void StopAllCoroutines()
        {
            foreach (var c in Coroutines.ToArray()) c.Stop();
            Coroutines.Clear();
        }

        public void Invoke(string methodName, float time) => EngineLoop.Invoke(this, methodName, time, -1f);

        public void CancelInvoke() => EngineLoop.CancelInvoke(this, null);

        public void CancelInvoke(string methodName) => EngineLoop.CancelInvoke(this, methodName);

        public bool IsInvoking(string methodName) => EngineLoop.IsInvoking(this, methodName);

    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            var instance = (ScriptableObject)Activator.CreateInstance(type, true);
            instance.name = type.Name;
            Serialized.FillDefaults(instance, 0);
            EngineLoop.CallMessage(instance, "Awake");
            EngineLoop.CallMessage(instance, "OnEnable");
            return instance;
        }
    }
}

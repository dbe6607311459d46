using UnityEngine;
using Zenject;

namespace Acme.Gui
{
    /// <summary>Makes an injected copy of a prefab under a parent (the views of the scene's windows and panels).</summary>
    public class PrefabsFactory
    {
        private readonly DiContainer _container;

        public PrefabsFactory(DiContainer container)
        {
            _container = container;
        }

        public T Create<T>(T prefab, Transform parent) where T : Object
        {
            var instance = _container.InstantiatePrefab(prefab, parent);
            return instance as T ?? (T)(object)instance.GetComponent(typeof(T));
        }
    }
}

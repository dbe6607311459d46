using UnityEngine;
using Zenject;

namespace Acme.Gui
{
    /// <summary>The view T of a window or panel, made from its prefab under the scene's UIHudInterface.</summary>
    public class UiInterfaceFactory<T> : IFactory<T> where T : Object
    {
        private readonly T _prefab;
        private readonly UIHudInterface _hud;
        private readonly PrefabsFactory _factory;

        public UiInterfaceFactory(T prefab, UIHudInterface hud, PrefabsFactory factory)
        {
            _prefab = prefab;
            _hud = hud;
            _factory = factory;
        }

        public T Create()
        {
            return _factory.Create(_prefab, _hud.transform);
        }
    }
}

using UnityEngine;
using Zenject;

namespace Acme.Gui
{
    /// <summary>The view T of a window or panel, made from its prefab under the scene's UIHudController.</summary>
    public class UiControllerFactory<T> : IFactory<T> where T : Object
    {
        private readonly T _prefab;
        private readonly UIHudController _hud;
        private readonly PrefabsFactory _factory;

        public UiControllerFactory(T prefab, UIHudController hud, PrefabsFactory factory)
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

// Stand-in for Zenject installers: MonoInstaller and ScriptableObjectInstaller, run by SceneContext.
using UnityEngine;

namespace Zenject
{
    public class MonoInstaller : MonoBehaviour
    {
        [Inject] private DiContainer _container;

        protected DiContainer Container => _container;

        // An installer's serialized Component/GameObject fields are prefabs, not children in the scene.
        protected internal override bool SerializedReferencesArePrefabs => true;

        public virtual void InstallBindings() { }
    }

    public class MonoInstaller<TDerived> : MonoInstaller where TDerived : MonoInstaller<TDerived>
    {
    }

    public class ScriptableObjectInstaller : ScriptableObject
    {
        [Inject] private DiContainer _container;

        protected DiContainer Container => _container;

        public virtual void InstallBindings() { }
    }

    public class ScriptableObjectInstaller<TDerived> : ScriptableObjectInstaller where TDerived : ScriptableObjectInstaller<TDerived>
    {
    }
}

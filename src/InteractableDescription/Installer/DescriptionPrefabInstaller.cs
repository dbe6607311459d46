/*
 * Provides the description view prefabs: the link view is instantiated once for any consumer, and
 * each prefab in the array is instantiated for DescriptionManager.
 */
using InteractableDescription.Views;
using UnityEngine;
using Zenject;

namespace InteractableDescription.Installer
{
    [CreateAssetMenu(fileName = "PrefabInstaller", menuName = "Description/PrefabInstaller")]
    public partial class DescriptionPrefabInstaller : ScriptableObjectInstaller<DescriptionPrefabInstaller>
    {
        [SerializeField] private LinkObjectDescription _linkDescription;
        [SerializeField] private BaseDescription[] _descriptions = new BaseDescription[0];

        public override void InstallBindings()
        {
            Container.Bind<LinkObjectDescription>().FromComponentInNewPrefab(_linkDescription).AsSingle();

            // Every array entry becomes a new instance of its prefab, visible only to
            // DescriptionManager, which then keys the views by Type.
            foreach (var desctiption in _descriptions)
                Container.Bind<BaseDescription>().FromComponentInNewPrefab(desctiption).WhenInjectedInto<DescriptionManager>();
        }
    }
}

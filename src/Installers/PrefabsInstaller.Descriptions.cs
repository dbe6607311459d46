/*
 * Handles five description-related prefabs: simple, quest and timer object descriptions, the link
 * component and the visual effect. For each one it instantiates one copy through the container,
 * then binds a factory whose Create builds a fresh copy from the same prefab. Both paths go
 * through the container, so fields marked for injection, such as the link component's container,
 * are filled in.
 */
using System;
using InteractableDescription.Component;
using InteractableDescription.Test;
using InteractableDescription.Views;
using Other.Assets.SampleTrees.Scripts.Manager;
using Survival.Views;
using UnityEngine;
using Zenject;

namespace Installers
{
    public partial class PrefabsInstaller : ScriptableObjectInstaller<PrefabsInstaller>
    {
        [SerializeField]
        private SimpleObjectDescription _simpleObjectDescription;

        [SerializeField]
        private SimpleObjectDescriptionQuest _simpleObjectDescriptionQuest;


        [SerializeField]
        private SimpleObjectDescriptionTimer _simpleObjectDescriptionTimer;

        [SerializeField]
        private LinkComponent _linkComponent;

        [SerializeField]
        private VisualEffect _visualEffect;

        /// <summary>
        /// Instantiates with injection and returns the prefab's component of type T; every caller
        /// here ignores the result.
        /// </summary>
        private T Install<T>(T prefab) where T : UnityEngine.Object =>
            Container.InstantiatePrefab(prefab)
                .GetComponent<T>();

        /// <summary>
        /// Each pair keeps the same order: one instance first, then the factory binding with
        /// FromComponentInNewPrefab, so each factory call creates a new object instead of reusing
        /// the first one.
        /// </summary>
        private void InstallDescriptions()
        {
            Install(_simpleObjectDescription);
            Container.BindFactory<SimpleObjectDescription, SimpleObjectDescription.Factory>()
                .FromComponentInNewPrefab(_simpleObjectDescription);
            Install(_simpleObjectDescriptionQuest);
            Container.BindFactory<SimpleObjectDescriptionQuest, SimpleObjectDescriptionQuest.Factory>()
                .FromComponentInNewPrefab(_simpleObjectDescriptionQuest);
            Install(_simpleObjectDescriptionTimer);
            Container.BindFactory<SimpleObjectDescriptionTimer, SimpleObjectDescriptionTimer.Factory>()
                .FromComponentInNewPrefab(_simpleObjectDescriptionTimer);
            Install(_linkComponent);
            Container
                .BindFactory<LinkComponent, LinkComponent.Factory>()
                .FromComponentInNewPrefab(_linkComponent);
            Install(_visualEffect);
            Container
            .BindFactory<VisualEffect, VisualEffect.Factory>()
            .FromComponentInNewPrefab(_visualEffect);
        }
    }
}

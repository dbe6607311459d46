/*
 * Tags a drop container object with a uid and type; disabling it raises OnDestroy once, then drops
 * every handler.
 */
using System;
using UnityEngine;

namespace Survival.Components
{
    [Serializable]
    public class DropContainerComponent : MonoBehaviour
    {
        public string Uid;
        public Survival.Controllers.DropContainerManager.Container.ContainerType Type;

        public event Action OnDestroy = () => { };

        private void OnDisable()
        {
            OnDestroy();
            OnDestroy = () => { };
        }
    }
}

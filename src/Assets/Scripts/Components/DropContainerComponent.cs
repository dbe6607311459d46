using System;
using UnityEngine;

namespace Survival.Components
{
    [Serializable]
    public class DropContainerComponent : MonoBehaviour
    {
        public event Action OnDestroy = () => { };

        private void OnDisable()
        {
            OnDestroy();
            OnDestroy = () => { };
        }
    }
}

using UnityEngine;
using Zenject;

namespace InteractableDescription.Views
{
    /// <summary>A world object's description prefab with a timer, made by its factory (PrefabsInstaller binds it);
    /// nothing in the game asks the factory for one.</summary>
    public class SimpleObjectDescriptionTimer : MonoBehaviour
    {
        public class Factory : Factory<SimpleObjectDescriptionTimer>
        {
        }
    }
}

using UnityEngine;
using Zenject;

namespace InteractableDescription.Views
{
    /// <summary>A world object's quest description prefab, made by its factory (PrefabsInstaller binds it);
    /// nothing in the game asks the factory for one.</summary>
    public class SimpleObjectDescriptionQuest : MonoBehaviour
    {
        public class Factory : Factory<SimpleObjectDescriptionQuest>
        {
        }
    }
}

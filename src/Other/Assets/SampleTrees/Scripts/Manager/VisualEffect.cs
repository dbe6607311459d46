using UnityEngine;
using Zenject;

namespace Other.Assets.SampleTrees.Scripts.Manager
{
    /// <summary>A visual effect prefab, made by its factory (PrefabsInstaller binds it); nothing in the game asks
    /// the factory for one.</summary>
    public class VisualEffect : MonoBehaviour
    {
        public class Factory : Factory<VisualEffect>
        {
        }
    }
}

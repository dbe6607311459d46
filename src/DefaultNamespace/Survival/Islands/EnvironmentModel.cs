/*
 * Hands out scene anchor points where drop containers and enemies are placed on an island, and
 * reports how many of each are configured; any index outside the configured range falls back to
 * this object's own transform.
 */
using Survival.Components;
using UnityEngine;

namespace DefaultNamespace.Survival.Islands
{
    public partial class EnvironmentModel : MonoBehaviour
    {
        [SerializeField] private Transform[] _placesForDropContainers;
        [SerializeField] private Transform[] _placesForEnemy;

        public Transform GetPlaceForDropContainer(int place)
        {
            // Negative or too-large indices, for example 5 with three places, return the model's
            // own transform instead of throwing.
            return place < 0 || place >= _placesForDropContainers.Length ? transform : _placesForDropContainers[place];
        }

        public Transform GetPlaceForEnemy(int place)
        {
            return place < 0 || place >= _placesForEnemy.Length ? transform : _placesForEnemy[place];
        }

        public int GetMaxEnemyPlaces() => _placesForEnemy.Length;
        public int GetMaxDropPlaces() => _placesForDropContainers.Length;
    }
}

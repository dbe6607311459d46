using UnityEngine;

namespace Things.Models
{
    [CreateAssetMenu(menuName = "Survival/PlayerLevels", fileName = "PlayerLevels" )]
    public partial class PlayerLevels : ScriptableObject
    {
        [SerializeField] private float _firstItemAward;
        [SerializeField] private float _extraItemsAward;
        [SerializeField] private Level[] _levels;

        /// <summary>A level: the experience it takes to pass it and the craft points passing it gives.</summary>
        [System.Serializable]
        public class Level
        {
            public float Expirience;
            public int CraftPoints;
        }

        public float FirstItemAward { get => _firstItemAward; }

        public float ExtraItemsAward { get => _extraItemsAward; }

        /// <summary>
        /// The serialized array itself is returned, so a caller changing an entry changes the
        /// asset's data.
        /// </summary>
        public Level[] Levels { get => _levels; }
    }
}

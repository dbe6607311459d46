using UnityEngine;

namespace Things.Models
{
    [CreateAssetMenu(menuName = "Survival/PlayerLevels", fileName = "PlayerLevels" )]
    public partial class PlayerLevels : ScriptableObject
    {
        public float FirstItemAward { get => _firstItemAward; }

        public float ExtraItemsAward { get => _extraItemsAward; }

        public Level[] Levels { get => _levels; }
    }
}

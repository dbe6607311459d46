/*
 * Asset holding the world clock settings: start hour, day length in minutes and clock speed,
 * read-only outside the inspector.
 */
using UnityEngine;

namespace Other.ScriptableObject{
    [CreateAssetMenu(menuName = "Survival/Time" , fileName = "WorldTime")]
    public partial class WorldTime : UnityEngine.ScriptableObject{
        [SerializeField] private int _startHour = 8;
        [SerializeField] private int _minutesInDay = 24 * 60;
        [SerializeField] private float _timeSpeed = 1f;

        /// <summary>Minutes of game time a second.</summary>
        public float TimeSpeed => _timeSpeed;

        public int StartHour => _startHour;

        public int MinutesInDay => _minutesInDay;
    }
}

using UnityEngine;

namespace Other.ScriptableObject{
    [CreateAssetMenu(menuName = "Survival/Time" , fileName = "WorldTime")]
    public partial class WorldTime : UnityEngine.ScriptableObject{
        public int StartHour => _startHour;

        public int MinutesInDay => _minutesInDay;
    }
}

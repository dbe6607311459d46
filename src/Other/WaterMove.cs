using UnityEngine;

namespace Other
{
    /// <summary>The sea's surface: its height is the water level below which the player swims.</summary>
    public class WaterMove : MonoBehaviour
    {
    }
}

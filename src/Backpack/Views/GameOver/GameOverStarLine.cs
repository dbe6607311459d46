using UnityEngine;
using Zenject;

namespace Backpack.Views.GameOver
{
    /// <summary>A line of stars on the game-over scene. Made from its prefab by its Factory.</summary>
    public class GameOverStarLine : MonoBehaviour
    {
        public class Factory : Factory<GameOverStarLine>
        {
        }
    }
}

using UnityEngine;
using Zenject;

namespace Backpack.Views.GameOver
{
    /// <summary>The lucky line of stars on the game-over scene. Made from its prefab by its Factory.</summary>
    public class GameOverStarLineLuck : MonoBehaviour
    {
        public class Factory : Factory<GameOverStarLineLuck>
        {
        }
    }
}

using UnityEngine;
using Zenject;

namespace Backpack.Views.GameOver
{
    /// <summary>A star of the game-over scene's score. Made from its prefab by its Factory.</summary>
    public class GameOverStar : MonoBehaviour
    {
        public class Factory : Factory<GameOverStar>
        {
        }
    }
}

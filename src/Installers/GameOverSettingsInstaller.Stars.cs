/*
 * Makes game-over stars and star lines creatable through the container. The star prefab is
 * instantiated once, and then factories are bound that build new copies of the star, star line and
 * luck star line prefabs.
 */
using Backpack.Views.GameOver;
using UnityEngine;
using Zenject;

namespace Installers
{
    public partial class GameOverSettingsInstaller : ScriptableObjectInstaller<GameOverSettingsInstaller>
    {
        [SerializeField]
        private GameOverStar _star;
        
        [SerializeField]
        private GameOverStarLine _line;
        
        [SerializeField]
        private GameOverStarLineLuck _lineLuck;
        
        /// <summary>
        /// Instantiates the prefab through the container, so its fields are injected, and returns
        /// its component of type T.
        /// </summary>
        private T Install<T>(T prefab) where T : Object =>
            Container.InstantiatePrefab(prefab)
                .GetComponent<T>();

        private void InstallStars()
        {
            // Only the star gets an instance at install time; the two line kinds get factories
            // only.
            Install(_star);
            Container.BindFactory<GameOverStar, GameOverStar.Factory>().FromComponentInNewPrefab(_star);
            Container.BindFactory<GameOverStarLine, GameOverStarLine.Factory>().FromComponentInNewPrefab(_line);
            Container.BindFactory<GameOverStarLineLuck, GameOverStarLineLuck.Factory>().FromComponentInNewPrefab(_lineLuck);
        }
    }
}

using System;
using Zenject;

namespace Installers
{
    /// <summary>The Game scene's composition: its managers, controllers and the signals they inject.</summary>
    public class SurvivalInstaller : MonoInstaller
    {
        /// <summary>Raised when the player quits the game; SaveGameManager saves then.</summary>
        public static event Action OnQuit;

        public override void InstallBindings()
        {
        }

        private void OnApplicationQuit()
        {
            OnQuit?.Invoke();
        }

        private void OnDestroy()
        {
            OnQuit = null;
        }
    }
}

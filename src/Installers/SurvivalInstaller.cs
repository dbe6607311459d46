using System;
using Acme.Gui;
using Acme.Gui.Controllers;
using Acme.Gui.Signals;
using Setting.Models;
using Spreadsheets.Stepables;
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
            InstallGui();
        }

        private void InstallGui()
        {
            Container.Bind<SignalManager>().AsSingle();
            Container.DeclareSignal<OnBack>();
            Container.Bind<UIHudController>().FromComponentInHierarchy().AsSingle();
            Container.Bind<UIHudInterface>().FromComponentInHierarchy().AsSingle();
            Container.BindInterfacesAndSelfTo<PrefabsFactory>().AsSingle();
            Container.BindInterfacesAndSelfTo<NavigationStack>().AsSingle();
            Container.BindInterfacesAndSelfTo<WindowsController>().AsSingle();
            Container.BindInterfacesAndSelfTo<StepablesManager>().AsSingle();
            Container.BindInterfacesAndSelfTo<GameSettings>().AsSingle().NonLazy();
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

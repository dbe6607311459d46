/*
 * Wires the game-over scene: the signal manager and back signal, GUI helpers, the leaderboard and
 * the box, respawn and statistics window managers with their transitions. EnterTo then opens the
 * scene on the statistics window.
 */
using Acme.Gui;
using Acme.Gui.Controllers;
using Acme.Gui.Signals;
using Acme.Gui.Interfaces;
using Acme.DataService;
using Acme.Cloud.DataService.Interfaces;
using Survival.Models;
using Survival.Windows;
using Survival.GameOver;
using Zenject;

namespace Installers
{
  public class GameOverInstaller : MonoInstaller
  {
    public override void InstallBindings()
    {
      InstallHelpers();
      InstallSignals();

      InstallManagers();
      // Runs last, because the code point it creates is NonLazy and needs the statistics manager
      // already bound.
      EnterTo<StatisticsWindowManager>();
    }

    private void InstallSignals()
    {
      Container.Bind<SignalManager>().AsSingle();
      Container.DeclareSignal<OnBack>();
    }

    private void InstallHelpers()
    {
      // Both HUD types must already exist in the scene hierarchy; they are looked up, not created.
      Container.Bind<UIHudController>().FromComponentInHierarchy().AsSingle();
      Container.Bind<UIHudInterface>().FromComponentInHierarchy().AsSingle();

      Container.BindInterfacesAndSelfTo<PrefabsFactory>().AsSingle();
      Container.BindInterfacesAndSelfTo<NavigationStack>().AsSingle();
      Container.BindInterfacesAndSelfTo<WindowsController>().AsSingle();

      Container.BindInterfacesAndSelfTo<Nicknames>().AsSingle();

      // This string is injected only into DictionaryDataService, so other string injections are
      // not affected.
      Container.Bind<string>().FromInstance("Leaderboard")
        .WhenInjectedInto<DictionaryDataService>();
      // Only the leaderboard receives this dictionary-backed data service.
      Container.Bind<IDataService>().To<DictionaryDataService>().AsSingle().WhenInjectedInto<Leaderboard>();

      Container.BindInterfacesAndSelfTo<Leaderboard>()
        .AsSingle();
    }

    private void InstallManagers()
    {
      // Boxes
      Container.BindInterfacesAndSelfTo<BoxesWindowManager>().AsSingle();

      // Respawn
      Container.BindInterfacesAndSelfTo<RespawnWindowManager>().AsSingle();
      Container.BindInterfacesAndSelfTo<RespawnWindowManager.Transitions>().AsSingle();

      // Statistics
      Container.BindInterfacesAndSelfTo<StatisticsWindowManager>().AsSingle();
      Container.BindInterfacesAndSelfTo<StatisticsWindowManager.Transitions>().AsSingle();
    }

    // --- Utils ---

    private void EnterTo<T>() where T : IWindowManager
    {
      // The code point gets the chosen manager as its IWindowManager; nothing else sees this
      // binding.
      Container.Bind<IWindowManager>()
        .To<T>()
        .WhenInjectedInto<CodePoint<T>>();

      // NonLazy builds the code point at startup, which is what opens the first window.
      Container.BindInterfacesAndSelfTo<CodePoint<T>>().AsSingle().NonLazy();
    }
  }
}

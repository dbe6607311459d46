using Acme.Ad;
using Acme.Gui;
using Acme.Gui.Controllers;
using Acme.Gui.Interfaces;
using Acme.Gui.Signals;
using Setting.Models;
using Quests;
using Survival.Controllers;
using Survival.Map;
using Survival.Views;
using Survival.Windows;
using Other;
using UnityEngine;
using UnityEngine.Playables;
using Zenject;

namespace Installers
{
  public partial class MapInstaller : MonoInstaller
  {
    public override void InstallBindings()
    {
      InstallSignals();
      InstallHelpers();
      InstallGui();
      EnterTo<MapManager>();
    }

    void InstallSignals()
    {
      Container.Bind<SignalManager>().AsSingle();
      Container.DeclareSignal<OnBack>();
      Container.DeclareSignal<Pause>();

      Container.Bind<AdSdk>()
        .FromNewComponentOnNewGameObject()
        .UnderTransform(transform.parent)
        .AsSingle();

      Container.DeclareSignal<MapSignals.LookAt>();
      Container.DeclareSignal<MapSignals.ZoomIn>();
      Container.DeclareSignal<MapSignals.ZoomOut>();
      Container.DeclareSignal<MapSignals.Raft>();
      Container.DeclareSignal<MapSignals.Misclick>();
    }

    void InstallHelpers()
    {
      Container.BindInterfacesAndSelfTo<GameSettings>().AsSingle().NonLazy();

      Container.BindInterfacesAndSelfTo<PrefabsFactory>().AsSingle();
      Container.BindInterfacesAndSelfTo<NavigationStack>().AsSingle();
      Container.BindInterfacesAndSelfTo<WindowsController>().AsSingle();

      Container.BindInterfacesAndSelfTo<EventRewardManager>().AsSingle();
      Container.BindInterfacesAndSelfTo<MapCameraManager>().AsSingle();
      Container.BindInterfacesAndSelfTo<TutorialManager>().AsSingle();
      Container.BindInterfacesAndSelfTo<WorldTimeManager>().AsSingle().NonLazy();

      Container.BindInstance(_dummy).AsSingle().NonLazy();
    }

    void InstallGui()
    {
      InstallUx();
      InstallLocations();
    }

    void InstallUx()
    {
      Container.BindInterfacesAndSelfTo<PauseManager>().AsSingle();
      Container.BindInterfacesAndSelfTo<UpdatesAnnounceManager>().AsSingle();
      Container.BindInterfacesAndSelfTo<EventPanelManager>().AsSingle();
      Container.BindInterfacesAndSelfTo<EventPanelManager.Transitions>().AsSingle();
      Container.BindInterfacesAndSelfTo<SidePanelManager>().AsSingle();
      Container.BindInterfacesAndSelfTo<SidePanelManager.Transitions>().AsSingle();
      Container.BindInterfacesAndSelfTo<MapManager>().AsSingle();
      Container.BindInterfacesAndSelfTo<AnnounceManager>().AsSingle().NonLazy();
      Container.BindInterfacesAndSelfTo<AnnounceManager.Transitions>().AsSingle();

      Container.Bind<PlayableDirector>().FromComponentInHierarchy().AsSingle();
      Container.Bind<UIHudInterface>().FromComponentInHierarchy().AsSingle();
      Container.Bind<MapPanView>().FromComponentInHierarchy().AsSingle();
      Container.BindInterfacesAndSelfTo<MapPanController>().AsSingle().NonLazy();
      Container.BindInterfacesAndSelfTo<MarkerManager>().AsSingle();

      Container.BindInterfacesAndSelfTo<LocationFactory>().AsSingle();
      Container.BindInterfacesAndSelfTo<ExitFromGameManagerForMap>().AsSingle();
    }

    void InstallLocations()
    {
      Container.Bind<ILocation>().WithId("Islands")
        .To<IslandsLocationController>().AsSingle();
      Container.Bind<ILocation>().WithId("Temple")
        .To<TempleLocationController>().AsSingle();
      Container.Bind<ILocation>().WithId("BoatIsland")
        .To<BoatLocationController>().AsSingle();
      Container.Bind<ILocation>().WithId("House")
        .To<HouseLocationController>().AsSingle();
      Container.Bind<ILocation>().WithId("Raft")
        .To<RaftLocationController>().AsSingle();
    }

    void EnterTo<T>() where T : IWindowManager, IOpen<string>
    {
      Container.Bind<IWindowManager>()
        .To<T>()
        .WhenInjectedInto<StringCodePoint<T>>();

      Container.BindInterfacesAndSelfTo<StringCodePoint<T>>().AsSingle().NonLazy();
    }

    [ContextMenu("Clear")]
    void ClearPrefs()
    {
      PlayerPrefs.DeleteAll();
      PlayerPrefs.Save();
    }
  }
}

/*
 * Wires the map scene. It declares the signals and the map camera signals, and sets up the player,
 * map events, inventory stack and local pushes. It then binds the settings, navigation, window and
 * map managers, the UX panels and transitions, the scene objects found in the hierarchy and the
 * five location controllers keyed by id. Last, EnterTo makes a string code point open the map
 * manager at startup.
 */
using Acme.Ad;
using Acme.Gui;
using Acme.Gui.Controllers;
using Acme.Gui.Interfaces;
using Acme.Gui.Signals;
using Containers.Models;
using Containers.Controllers;
using LocalPushNotification;
using Setting.Models;
using Quests;
using Survival.Controllers;
using Survival.Map;
using Survival.MapEvents;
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
    /// <summary>
    /// Scene object bound as an instance at the end of InstallHelpers.
    /// </summary>
    [SerializeField] private Dummy _dummy;

    public override void InstallBindings()
    {
      InstallSignals();
      InstallPlayer();
      InstallHelpers();
      InstallGui();
      // Runs last because it needs MapManager, bound inside InstallGui, to exist.
      EnterTo<MapManager>();
    }

    void InstallSignals()
    {
      Container.Bind<SignalManager>().AsSingle();
      Container.DeclareSignal<OnBack>();
      Container.DeclareSignal<Pause>();

      // The map scene creates its own ad SDK object next to this installer.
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

    // The player, the inventory the expeditions' rewards go into, the expeditions and the local pushes.
    void InstallPlayer()
    {
      Container.BindInterfacesAndSelfTo<ContainersFactory>().AsSingle();
      Container.BindInterfacesAndSelfTo<PlayerManager>().AsSingle();
      Container.BindInterfacesAndSelfTo<MapEventsManager>().AsSingle();

      // Repeats the backpack (15, resizable) and belt (5, fixed) settings inline with the backpack
      // first; changing the GameInstaller values does not change these.
      Container.Bind<StackContainer>()
        .FromMethod(context => context.Container.Resolve<ContainersFactory>().SuperStack(
          new Storage.Settings { Size = 15, Uid = "Backpack", Resizable = true },
          new Storage.Settings { Size = 5, Uid = "Belt", Resizable = false }))
        .AsSingle();

      Container.BindInterfacesAndSelfTo<LocalPushManager>().AsSingle();
      Container.BindInterfacesAndSelfTo<LocalPushController>().AsSingle();
      Container.BindInterfacesAndSelfTo<LocalPushAndroidProvider>().AsSingle();
    }

    void InstallHelpers()
    {
      // NonLazy loads the game settings at startup, before any window asks for them.
      Container.BindInterfacesAndSelfTo<GameSettings>().AsSingle().NonLazy();

      Container.BindInterfacesAndSelfTo<PrefabsFactory>().AsSingle();
      Container.BindInterfacesAndSelfTo<NavigationStack>().AsSingle();
      Container.BindInterfacesAndSelfTo<WindowsController>().AsSingle();

      Container.BindInterfacesAndSelfTo<EventRewardManager>().AsSingle();
      Container.BindInterfacesAndSelfTo<MapCameraManager>().AsSingle();
      Container.BindInterfacesAndSelfTo<TutorialManager>().AsSingle();
      // Built at startup so world time runs even before anything injects it.
      Container.BindInterfacesAndSelfTo<WorldTimeManager>().AsSingle().NonLazy();

      // NonLazy has the container inject the dummy at startup.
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
      // The announcement opens over the map, which its code point opens first.
      Container.BindInitializableExecutionOrder<AnnounceManager>(1);

      // These components must already be present in the scene.
      Container.Bind<PlayableDirector>().FromComponentInHierarchy().AsSingle();
      Container.Bind<UIHudInterface>().FromComponentInHierarchy().AsSingle();
      Container.Bind<MapPanView>().FromComponentInHierarchy().AsSingle();
      // Created at startup so the map can be dragged immediately.
      Container.BindInterfacesAndSelfTo<MapPanController>().AsSingle().NonLazy();
      Container.BindInterfacesAndSelfTo<MarkerManager>().AsSingle();

      Container.BindInterfacesAndSelfTo<LocationFactory>().AsSingle();
      Container.BindInterfacesAndSelfTo<ExitFromGameManagerForMap>().AsSingle();
    }

    void InstallLocations()
    {
      // Each location is found by its string id; injecting ILocation needs a matching [Inject(Id =
      // ...)].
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

    /// <summary>
    /// Works only with managers that can be opened with a string argument; the NonLazy code point
    /// opens the manager at startup.
    /// </summary>
    void EnterTo<T>() where T : IWindowManager, IOpen<string>
    {
      Container.Bind<IWindowManager>()
        .To<T>()
        .WhenInjectedInto<StringCodePoint<T>>();

      Container.BindInterfacesAndSelfTo<StringCodePoint<T>>().AsSingle().NonLazy();
    }

    /// <summary>
    /// Shows in the inspector's context menu; it removes every PlayerPrefs key, including any saved
    /// progress, and Save writes that to disk right away.
    /// </summary>
    [ContextMenu("Clear")]
    void ClearPrefs()
    {
      PlayerPrefs.DeleteAll();
      PlayerPrefs.Save();
    }
  }
}

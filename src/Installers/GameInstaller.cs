/*
 * Wires the main game scene's container. It defines three storages: a fixed 5-slot belt, a
 * resizable 15-slot backpack and a fixed 4-slot equipment storage. Each consumer gets a cell,
 * storage or stack view of them through ContainersFactory, chosen per consumer with
 * WhenInjectedInto conditions. It also binds the player and map-event managers, the local push
 * classes, the signals and a game timer built from a prefab. The signal classes at the end carry a
 * bool, an int and a string payload.
 */
using UnityEngine;
using Things;
using Containers;
using Containers.Models;
using Containers.Controllers;
using Survival.Controllers;
using Survival.Windows;
using Survival.MapEvents;
using LocalPushNotification;

namespace Installers
{
  public partial class GameInstaller : Zenject.MonoInstaller
  {
    /// <summary>
    /// Prefab holding the timer component; it is instantiated when the container starts.
    /// </summary>
    [SerializeField] private Acme.Utils.GameTimer _timer;

    public override void InstallBindings()
    {
      // Containers
      Storage.Settings belt = new Storage.Settings
      {
        Size = 5,
        Uid = "Belt",
        Resizable = false
      };
      Storage.Settings backpack = new Storage.Settings
      {
        Size = 15,
        Uid = "Backpack",
        Resizable = true
      };
      Storage.Settings equipment = new Storage.Settings
      {
        Size = 4,
        Uid = "Equipment",
        Resizable = false
      };

      // individual
      Container.Bind<CellContainer>()
        .FromMethod(c =>
          GetContainersFactory(c).Cell(belt)
        )
        .WhenInjectedInto<Survival.Windows.Panels.HudBeltManager>();

      // The backpack view gets only the 15-slot backpack, not the combined stack.
      Container.Bind<IStorage>()
				.FromMethod(c =>
					GetContainersFactory(c).Container(backpack)
				)
				.WhenInjectedInto<Survival.Views.UIBackpackView>();

      // The inventory observer sees the backpack alone as a stack.
      Container.Bind<StackContainer>()
        .FromMethod(с =>
          GetContainersFactory(с).Stack(backpack)
        )
        .WhenInjectedInto<Survival.Controllers.InventoryObserver>();

      // combine
			Container.Bind<StackContainer>()
				.FromMethod(с =>
					GetContainersFactory(с).SuperStack(backpack, belt)
				)
				.WhenInjectedInto<Survival.Windows.Consumator>();

			// crafting
			Container.Bind<StackContainer>()
				.FromMethod(context =>
					GetContainersFactory(context).SuperStack(belt, backpack)
				)
				.WhenInjectedInto<CraftingQueue>();

      // global
			Container.Bind<StackContainer>()
				.FromMethod(context =>
					GetContainersFactory(context).SuperStack(backpack, belt)
				)
				.AsSingle();

			// One cell container spanning backpack, belt and equipment, in that order, shared by
			// every consumer without a more specific binding.
			Container.Bind<CellContainer>()
				.FromMethod(context =>
					GetContainersFactory(context).MultyCell(
          new Storage.Settings[] { backpack, belt, equipment })
				)
				.AsSingle();

			// No scope is set, so each injection of an id-tagged storage calls the factory again;
			// whether these share contents is decided inside ContainersFactory.
			Container.Bind<IStorage>()
				.WithId("backpack")
				.FromMethod(context =>
					GetContainersFactory(context).Container(backpack)
				);

			Container.Bind<IStorage>()
				.WithId("belt")
				.FromMethod(context =>
					GetContainersFactory(context).Container(belt)
				);

			Container.Bind<IStorage>()
				.WithId("equipment")
				.FromMethod(context =>
					GetContainersFactory(context).Container(equipment)
				);

			// The FromMethod lambdas above resolve the factory only when a consumer is built, so
			// binding it after them works.
			Container.BindInterfacesAndSelfTo<ContainersFactory>().AsSingle();

      // Systems
			Container.BindInterfacesAndSelfTo<PlayerManager>()
        .AsSingle()
        .NonLazy();

      Container.BindInterfacesAndSelfTo<Survival.MapEvents.MapEventsManager>()
        .AsSingle()
        .NonLazy();

      Container.BindInterfacesAndSelfTo<LocalPushManager>()
        .AsSingle();

      // Signals
			Container.DeclareSignal<Pause>();
      Container.DeclareSignal<TutorialQuestStart>();
      Container.DeclareSignal<OnPickupDropContainer>();
      Container.DeclareSignal<EndGameTimer>();

      // timer
      Container.BindInterfacesAndSelfTo<Acme.Utils.GameTimer>()
        .FromComponentInNewPrefab(_timer)
        .AsSingle()
        .NonLazy();

      Container.BindInterfacesAndSelfTo<LocalPushController>()
        .AsSingle();

      Container.BindInterfacesAndSelfTo<LocalPushAndroidProvider>()
        .AsSingle();
    }

    /// <summary>
    /// Resolves the factory from the container of the injection context, so each storage lambda
    /// uses the shared singleton.
    /// </summary>
    private static ContainersFactory GetContainersFactory(Zenject.InjectContext context)
    {
      return context.Container.Resolve<ContainersFactory>();
    }
  }

  /// <summary>
  /// Carries a bool, most likely whether the game is paused.
  /// </summary>
  public class Pause : Zenject.Signal<bool, Pause> {}
  /// <summary>
  /// Carries an int payload.
  /// </summary>
  public class EndGameTimer : Zenject.Signal<int, EndGameTimer> {}
  /// <summary>
  /// Carries a string payload.
  /// </summary>
  public class TutorialQuestStart : Zenject.Signal<string, TutorialQuestStart> {}
}

/*
 * Composes the Game scene in Zenject: InstallBindings runs ten grouped installers that declare the
 * scene's signals and bind its managers, controllers, views and their nested Transitions classes.
 * Most bindings are AsSingle and are built only when first injected. NonLazy bindings are built
 * once all installers have run, and BindInitializableExecutionOrder(1) makes a few Initialize
 * calls run after those at the default order, such as HudPanelManager's. The static OnQuit event
 * is raised from Unity's OnApplicationQuit and cleared in OnDestroy.
 */
using System;
using Acme.Gui;
using Acme.Gui.Controllers;
using Acme.Gui.Interfaces;
using Acme.Gui.Signals;
using Setting.Models;
using Spreadsheets.Stepables;
using Survival.Controllers;
using Survival.Signals;
using Survival.Windows;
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
            // These calls only register bindings, and Zenject builds the objects after
            // InstallBindings returns. Their order therefore does not decide which object is built
            // or initialized first; NonLazy and the execution orders below do that.
            InstallGui();
            InstallHud();
            InstallInventory();
            InstallLoot();
            InstallIslands();
            InstallBuilding();
            InstallQuests();
            InstallGame();
            InstallPlayer();
            InstallEnemies();
        }

        /// <summary>
        /// The save manager and the HUD's entry point; the execution orders in InstallBuilding and
        /// InstallPlayer depend on HudPanelManager's Initialize, bound here.
        /// </summary>
        private void InstallGame()
        {
            Container.DeclareSignal<OnInterfaceInitialized>();
            // BindInterfacesAndSelfTo also binds every interface the class implements, so Zenject
            // calls its IInitializable, ITickable or IDisposable members if it has them, and it
            // can still be injected by its own type.
            Container.BindInterfacesAndSelfTo<SaveGameManager>().AsSingle();
            // The HUD opens before HudPanelManager's Initialize loads the save: its views wake (the tutorial's
            // view sees a first launch) before the launch is counted.
            EnterTo<HudPanelManager>();
            // HudPanelManager keeps the default Initialize order, so its Initialize runs before
            // StationManager's, LowStatusManager's and ExpirienceManager's, which are set to 1.
            Container.BindInterfacesAndSelfTo<HudPanelManager>().AsSingle();
        }

        /// <summary>
        /// Registers T as the window that CodePoint&lt;T&gt; opens. The opening at scene start
        /// comes from the NonLazy binding below, not from any caller asking for it.
        /// </summary>
        private void EnterTo<T>() where T : IWindowManager
        {
            // WhenInjectedInto limits this IWindowManager binding to CodePoint<T>. Other classes
            // that ask for IWindowManager do not get it, and EnterTo calls for other window types
            // would each add their own conditional binding without making IWindowManager
            // ambiguous.
            Container.Bind<IWindowManager>()
                .To<T>()
                .WhenInjectedInto<CodePoint<T>>();

            // NonLazy builds CodePoint<T> when the container starts even though nothing injects
            // it. Without it, the CodePoint would never be created and the window it opens would
            // not open.
            Container.BindInterfacesAndSelfTo<CodePoint<T>>().AsSingle().NonLazy();
        }

        private void InstallGui()
        {
            // The scene's signal declarations below and the classes that fire or listen to them
            // share this one SignalManager.
            Container.Bind<SignalManager>().AsSingle();
            Container.DeclareSignal<OnBack>();
            // FromComponentInHierarchy looks the component up in the scene. Resolving fails if
            // none exists there, and AsSingle hands that one found instance to every consumer.
            Container.Bind<UIHudController>().FromComponentInHierarchy().AsSingle();
            Container.Bind<UIHudInterface>().FromComponentInHierarchy().AsSingle();
            Container.BindInterfacesAndSelfTo<PrefabsFactory>().AsSingle();
            Container.BindInterfacesAndSelfTo<NavigationStack>().AsSingle();
            Container.BindInterfacesAndSelfTo<WindowsController>().AsSingle();
            Container.BindInterfacesAndSelfTo<StepablesManager>().AsSingle();
            // NonLazy builds the settings at scene start, so any work done in their constructor
            // happens even if no class injects them.
            Container.BindInterfacesAndSelfTo<GameSettings>().AsSingle().NonLazy();
        }

        /// <summary>The HUD controls and the action button's activities; floating debris, the hook and fishing.</summary>
        private void InstallHud()
        {
            // DeclareSignal registers each signal type in this container so it can be injected for
            // Fire and Listen. A class that injects a signal not declared here or in a parent
            // container cannot be resolved.
            Container.DeclareSignal<Survival.Signals.ScreenStateChange>();
            Container.DeclareSignal<Survival.Signals.HideBeltBar>();
            Container.DeclareSignal<Survival.Signals.ScreenMessage>();
            Container.DeclareSignal<Survival.Signals.AddSpecialItem>();
            Container.DeclareSignal<Survival.Signals.RemoveSpecialItem>();
            Container.DeclareSignal<Survival.Signals.TestSpawnPickable>();
            Container.DeclareSignal<Survival.Signals.DoPickup>();
            Container.DeclareSignal<Survival.Signals.GetPickable>();

            Container.BindInterfacesAndSelfTo<Survival.Windows.Panels.HudControlsManager>().AsSingle();
            // The nested Transitions class is a separate singleton from its HudControlsManager and
            // is bound by its own type only. The same pattern recurs for other managers below.
            Container.Bind<Survival.Windows.Panels.HudControlsManager.Transitions>().AsSingle();
            Container.BindInterfacesAndSelfTo<Survival.Windows.Panels.HudFishingBobber>().AsSingle();

            // Each activity is its own singleton, registered with all its interfaces.
            Container.BindInterfacesAndSelfTo<Survival.Activities.Pickup>().AsSingle();
            Container.BindInterfacesAndSelfTo<Survival.Activities.PickupContainer>().AsSingle();
            Container.BindInterfacesAndSelfTo<Survival.Activities.Station>().AsSingle();
            Container.BindInterfacesAndSelfTo<Survival.Activities.Hook>().AsSingle();
            Container.BindInterfacesAndSelfTo<Survival.Activities.Fishing>().AsSingle();
            Container.BindInterfacesAndSelfTo<Survival.Activities.Consume>().AsSingle();
            Container.BindInterfacesAndSelfTo<Survival.Activities.Nothing>().AsSingle();
            Container.BindInterfacesAndSelfTo<Survival.Activities.Swimming>().AsSingle();
            Container.BindInterfacesAndSelfTo<Survival.Activities.Spear>().AsSingle();
            Container.BindInterfacesAndSelfTo<Survival.Activities.Pickaxe>().AsSingle();

            Container.Bind<Survival.Drawers.ArmsDrawer>().FromComponentInHierarchy().AsSingle();
            Container.Bind<Survival.Activities.Arms>().AsSingle();
            Container.Bind<Survival.Helpers.Caster>().AsSingle();
            // FromNewComponentOnNewGameObject makes a fresh GameObject to carry UnityHelper, so
            // the scene needs no object for it. Coroutines started through it stop if that
            // GameObject is destroyed.
            Container.Bind<Other.UnityHelper>().FromNewComponentOnNewGameObject().AsSingle();
            // AudioPlayer must already sit in the scene. Its Awake adds an AudioSource when the
            // object has none.
            Container.Bind<Other.AudioPlayer>().FromComponentInHierarchy().AsSingle();
            Container.Bind<Survival.Ux.ResourcesManager>().AsSingle();

            // The spawner, the floating items and the pickables list share this group; only the
            // first two register their interfaces.
            Container.BindInterfacesAndSelfTo<Survival.Controllers.PickableSpawner>().AsSingle();
            Container.BindInterfacesAndSelfTo<Survival.Controllers.FloatingItemsManager>().AsSingle();
            Container.Bind<Survival.Controllers.PickablesManager>().AsSingle();
        }

        /// <summary>The backpack window and its panels, the character panel, the belt, crafting and their popups.</summary>
        private void InstallInventory()
        {
            Container.DeclareSignal<Survival.Signals.ItemCrafted>();
            Container.DeclareSignal<Survival.Signals.RecipeSelect>();
            Container.DeclareSignal<Survival.Signals.BackpackClose>();
            Container.DeclareSignal<Survival.Signals.BonfireTutorial>();
            Container.DeclareSignal<Survival.Signals.AddItem>();
            Container.DeclareSignal<Survival.Signals.AddItemMessage>();
            Container.DeclareSignal<Survival.Signals.LowStatusSignal>();

            // SelectionManager and CraftingQueue are plain singletons; the inventory panels that
            // inject them share one selection and one queue.
            Container.Bind<Survival.Controllers.SelectionManager>().AsSingle();
            Container.Bind<Survival.Controllers.CraftingQueue>().AsSingle();
            Container.BindInterfacesAndSelfTo<Survival.Controllers.InventoryObserver>().AsSingle();
            Container.Bind<Survival.Controllers.InventoryObserver.Transitions>().AsSingle();

            Container.Bind<Survival.Windows.BackpackManager>().AsSingle();
            Container.Bind<Survival.Windows.BackpackManager.Transitions>().AsSingle();
            Container.BindInterfacesAndSelfTo<Survival.Widgets.DragInventoryManager>().AsSingle();
            Container.BindInterfacesAndSelfTo<Survival.Widgets.DragInventoryManagerExtendable>().AsSingle();
            Container.Bind<Survival.Widgets.DragInventoryManagerExtendable.Transitions>().AsSingle();
            Container.BindInterfacesAndSelfTo<Survival.Windows.Panels.InventoryManager>().AsSingle();
            Container.BindInterfacesAndSelfTo<Survival.Windows.Panels.InventoryInfoManager>().AsSingle();
            Container.BindInterfacesAndSelfTo<Survival.Windows.Panels.InventoryInfoManagerNEW>().AsSingle();
            Container.BindInterfacesAndSelfTo<Survival.Windows.Panels.HudBeltManager>().AsSingle();

            Container.Bind<Survival.Windows.CraftingManager>().AsSingle();
            Container.BindInterfacesAndSelfTo<Survival.Windows.Panels.RecipesManager>().AsSingle();
            Container.BindInterfacesAndSelfTo<Survival.Windows.Panels.CraftInfoManager>().AsSingle();
            Container.Bind<Survival.Windows.Panels.CraftInfoManager.Transitions>().AsSingle();

            Container.Bind<Survival.Windows.YesNoPopupManager>().AsSingle();
            Container.Bind<Survival.Windows.AlertPopupManager>().AsSingle();
            Container.Bind<Survival.Windows.AlertAttentionPopupManager>().AsSingle();
            // Of the four popups, only this one registers its interfaces; the other three are
            // bound by their own type only.
            Container.BindInterfacesAndSelfTo<Survival.Windows.NotEnoughSpacePopupManager>().AsSingle();
        }

        /// <summary>Loot containers and their panels, the double reward, the dublon chest; event and text messages,
        /// the console feed; the HUD markers; interstitials.</summary>
        private void InstallLoot()
        {
            Container.DeclareSignal<Survival.Signals.EventMessage>();
            Container.DeclareSignal<Survival.Signals.ShowMessage>();
            Container.DeclareSignal<Survival.Signals.HideMessage>();
            Container.DeclareSignal<Survival.Signals.TestAdvSwitch>();
            Container.DeclareSignal<Markers.Signals.ListenMarker>();
            Container.DeclareSignal<Markers.Signals.UnlistenMarker>();
            Container.DeclareSignal<Survival.Signals.OpenDropContainer>();
            // TextMessageSignals is bound with Bind rather than DeclareSignal, so it is injected
            // as an ordinary singleton and not as a signal. StatusSignals and QuestSignals below
            // follow the same pattern.
            Container.Bind<Survival.Signals.TextMessageSignals>().AsSingle();

            // Two different classes are named DropContainerManager, one in Survival.Controllers
            // and one in Survival.Windows.Panels. Their full names keep the two bindings and their
            // Transitions apart.
            Container.BindInterfacesAndSelfTo<Survival.Controllers.DropContainerManager>().AsSingle();
            Container.Bind<Survival.Controllers.DropContainerManager.Transitions>().AsSingle();
            Container.BindInterfacesAndSelfTo<Survival.Windows.Panels.DropContainerManager>().AsSingle();
            Container.Bind<Survival.Windows.Panels.DropContainerManager.Transitions>().AsSingle();
            Container.BindInterfacesAndSelfTo<Survival.Windows.Panels.DropContainerManagerClosed>().AsSingle();
            Container.Bind<Survival.Windows.Panels.DropContainerManagerClosed.Transitions>().AsSingle();
            Container.Bind<Survival.Windows.DoubleRewardManager>().AsSingle();
            Container.Bind<Survival.Windows.DoubleRewardManager.Transitions>().AsSingle();
            Container.BindInterfacesAndSelfTo<DropContainers.DublonChestOpenController>().AsSingle();
            Container.Bind<DropContainers.DublonChestOpenController.Transitions>().AsSingle();
            Container.Bind<Survival.Windows.DublonChestOpenManager>().AsSingle();
            Container.Bind<Survival.Windows.DublonChestOpenManager.Transitions>().AsSingle();

            // HudMarkerManager subscribes to ListenMarker and UnlistenMarker in its constructor,
            // so NonLazy makes those subscriptions exist from scene start. A marker fired before
            // anything injected the manager would otherwise never reach the HUD.
            Container.BindInterfacesAndSelfTo<Survival.Windows.ConsoleManager>().AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<Markers.HudMarkerManager>().AsSingle().NonLazy();
            Container.Bind<Survival.Views.Panels.UiPointer>().AsSingle();
            Container.BindInterfacesAndSelfTo<Survival.Helpers.InterstitialController>().AsSingle();
        }

        /// <summary>The islands around the raft, their markers and the windows to travel to one.</summary>
        private void InstallIslands()
        {
            Container.Bind<DefaultNamespace.Survival.Islands.IslandsFabric>().AsSingle();
            // NonLazy creates the generator at scene start; the fabric it may use is built only on
            // first injection.
            Container.Bind<DefaultNamespace.Survival.Islands.IslandsGenerator>().AsSingle().NonLazy();
            Container.Bind<DefaultNamespace.Survival.Islands.View.Windows.Managers.NoBoatWindowManager>().AsSingle();
            Container.Bind<DefaultNamespace.Survival.Islands.View.Windows.Managers.SwimToIslandWindowManager>().AsSingle();
            Container.Bind<Survival.Windows.BackToRaftPopupManager>().AsSingle();
        }

        /// <summary>The raft's construction model, the build preview, the Build and Axe activities; the stations and
        /// their backpack panels.</summary>
        private void InstallBuilding()
        {
            Container.DeclareSignal<Construct.Model.FindConstructionPlace>();
            Container.DeclareSignal<Survival.Signals.OpenStation>();
            Container.DeclareSignal<Survival.Signals.BuildComplete>();
            Container.DeclareSignal<Survival.Signals.ResetBuilding>();
            Container.DeclareSignal<Survival.Signals.CollectItems>();

            // The coordinates, building, plane and builder are single shared instances, so every
            // consumer works on one raft model.
            Container.Bind<Construct.Model.Coordinates>().AsSingle();
            Container.Bind<Construct.Model.Building>().AsSingle();
            Container.Bind<Construct.Model.HorizontalPlane>().AsSingle();
            Container.Bind<Construct.Model.Builder>().AsSingle();
            Container.Bind<Survival.Widgets.BuilderPreviewFactory>().AsSingle();
            Container.Bind<Survival.Widgets.BuilderPreview>().FromComponentInHierarchy().AsSingle();
            Container.Bind<Survival.Windows.BuilderPreviewManager>().AsSingle();
            Container.BindInterfacesAndSelfTo<Survival.Activities.Build>().AsSingle();
            Container.BindInterfacesAndSelfTo<Survival.Activities.Axe>().AsSingle();

            // StationManager registers its interfaces, so Zenject calls its Initialize at the
            // order set on the next line.
            Container.BindInterfacesAndSelfTo<Survival.Controllers.StationManager>().AsSingle();
            // it takes the player that HudPanelManager's Initialize loads or creates
            Container.BindInitializableExecutionOrder<Survival.Controllers.StationManager>(1);
            Container.Bind<Survival.Controllers.StationManager.Transitions>().AsSingle();
            Container.BindInterfacesAndSelfTo<Survival.Windows.Panels.ManufactureManager>().AsSingle();
            Container.Bind<Survival.Windows.Panels.ManufactureManager.Transitions>().AsSingle();
            Container.BindInterfacesAndSelfTo<Survival.Windows.Panels.FabricManager>().AsSingle();
            Container.BindInterfacesAndSelfTo<Survival.Windows.Panels.CollectorManager>().AsSingle();
            Container.BindInterfacesAndSelfTo<Survival.Windows.Panels.ChestManager>().AsSingle();
            Container.Bind<Survival.Windows.Panels.ChestManager.Transitions>().AsSingle();
            Container.BindInterfacesAndSelfTo<Survival.Windows.Panels.ChristmasManager>().AsSingle();
            Container.Bind<Survival.Windows.Panels.ChristmasManager.Transitions>().AsSingle();
        }

        /// <summary>The player: statuses, eating, death, experience, moving, the world's time, the pause and exit windows.</summary>
        private void InstallPlayer()
        {
            Container.DeclareSignal<Survival.Signals.Consume>();
            Container.DeclareSignal<Survival.Signals.Die>();
            Container.DeclareSignal<Survival.Signals.Damage>();
            Container.DeclareSignal<Survival.Signals.AddExpirience>();
            Container.DeclareSignal<Survival.Signals.ShowStatus>();
            Container.DeclareSignal<Survival.Signals.HideStatus>();
            Container.DeclareSignal<Survival.Signals.Swimming>();
            Container.DeclareSignal<Survival.Signals.PlayerLookAt>();

            // One PlayerStatus model is shared by the status, consume, alert and death classes
            // that inject it.
            Container.Bind<Survival.Models.PlayerStatus>().AsSingle();
            Container.BindInterfacesAndSelfTo<Survival.Windows.PlayerStatusManager>().AsSingle().NonLazy();
            Container.Bind<Survival.Windows.Consumator>().AsSingle();
            // DeathController registers no interfaces, so NonLazy is the only thing that builds it
            // when nothing injects it; it exists from scene start.
            Container.Bind<Survival.Controllers.DeathController>().AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<Survival.Windows.Panels.LowStatusManager>().AsSingle().NonLazy();
            Container.Bind<Survival.Windows.Panels.LowStatusManager.Transitions>().AsSingle();
            Container.BindInterfacesAndSelfTo<Survival.Windows.Panels.HealthManager>().AsSingle();
            Container.Bind<Survival.Windows.Panels.HealthManager.Transitions>().AsSingle();
            Container.BindInterfacesAndSelfTo<Survival.Windows.Panels.ExpirienceManager>().AsSingle().NonLazy();
            // both take the player that HudPanelManager's Initialize loads or creates
            Container.BindInitializableExecutionOrder<Survival.Windows.Panels.LowStatusManager>(1);
            // Without order 1, these Initialize calls could run before HudPanelManager's at the
            // default order and find no player yet.
            Container.BindInitializableExecutionOrder<Survival.Windows.Panels.ExpirienceManager>(1);
            Container.Bind<Survival.Signals.StatusSignals>().AsSingle();
            Container.Bind<Survival.Windows.Panels.StatusManager>().AsSingle();
            Container.BindInterfacesAndSelfTo<Survival.Windows.HpAlertManager>().AsSingle();
            Container.Bind<Survival.Windows.HpAlertManager.Transitions>().AsSingle();
            Container.BindInterfacesAndSelfTo<Survival.Windows.ThirstHungerAlertManager>().AsSingle();
            Container.Bind<Survival.Windows.ThirstHungerAlertManager.Transitions>().AsSingle();

            Container.Bind<Survival.Views.Movement>().FromComponentInHierarchy().AsSingle();
            Container.BindInterfacesAndSelfTo<Survival.Controllers.MovementController>().AsSingle();
            // NonLazy builds the clock at scene start; its constructor sets WorldTime to the start
            // hour and subscribes to the pause signal. Its ITickable binding then advances the
            // time every frame.
            Container.BindInterfacesAndSelfTo<Other.WorldTimeManager>().AsSingle().NonLazy();

            Container.BindInterfacesAndSelfTo<Survival.Windows.PauseManager>().AsSingle();
            Container.BindInterfacesAndSelfTo<Survival.Windows.ExitFromGameManager>().AsSingle();
        }

        /// <summary>The quests and the tutorial that chains them, the HUD's quest panel and the quests' messages.
        /// The interactable tree, the tutorial's steps and the descriptions have their own installers.</summary>
        private void InstallQuests()
        {
            Container.DeclareSignal<Quests.Signals.QuestAwake>();
            Container.DeclareSignal<Quests.Signals.QuestStart>();
            Container.DeclareSignal<Quests.Signals.QuestFinish>();
            Container.DeclareSignal<Quests.Signals.QuestDone>();
            Container.DeclareSignal<Quests.Signals.QuestChange>();
            Container.Bind<Quests.Signals.QuestSignals>().AsSingle();
            Container.DeclareSignal<Survival.Signals.TutorialStepDone>();
            Container.DeclareSignal<Survival.Signals.TutorialDone>();

            // QuestManager and TutorialManager register no interfaces, so Zenject calls none of
            // their lifecycle methods; the HUD panel and text message below do register theirs.
            Container.Bind<Quests.QuestManager>().AsSingle();
            Container.Bind<Quests.TutorialManager>().AsSingle();
            Container.BindInterfacesAndSelfTo<Quests.HudQuestManager>().AsSingle();
            Container.BindInterfacesAndSelfTo<Quests.QuestTextMessage>().AsSingle();
        }

        /// <summary>Enemies and fighting: the shark, the zombie raids and their rafts, damage both ways, the enemies'
        /// health bars and the enemy notification.</summary>
        private void InstallEnemies()
        {
            Container.DeclareSignal<Survival.Signals.DamageWithPosition>();
            Container.DeclareSignal<Survival.Signals.EnemyCreate>();
            Container.DeclareSignal<Survival.Signals.EnemyDestroy>();
            Container.DeclareSignal<Survival.Signals.EnemyActionDone>();
            Container.DeclareSignal<Survival.Signals.VehicleArrivedToPoint>();
            Container.DeclareSignal<Survival.Signals.VehiclePause>();
            Container.DeclareSignal<Survival.Signals.VehicleDestroy>();
            Container.DeclareSignal<Survival.Signals.VehicleManagement>();

            // The fabric, spawners and shark manager register their interfaces; RaftManager is a
            // plain singleton they can inject.
            Container.BindInterfacesAndSelfTo<DefaultNamespace.Survival.Ai.Enemy.EnemyFabric>().AsSingle();
            Container.BindInterfacesAndSelfTo<Survival.Ai.Vehicles.VehiclesSpawingManager>().AsSingle();
            Container.BindInterfacesAndSelfTo<Survival.Ai.EnemySpawingManager>().AsSingle();
            Container.Bind<Survival.Ai.Raft.RaftManager>().AsSingle();
            Container.BindInterfacesAndSelfTo<Survival.Ai.Shark.SharkManager>().AsSingle();
            Container.Bind<Construct.Controller.BuilderHelper>().AsSingle();
            Container.Bind<DamageSystem.DamageManager>().AsSingle();
            // FromMethod reads Camera.main each time this binding is resolved, which happens once
            // because HealthBarManager is a singleton. It is null if no enabled camera is tagged
            // MainCamera when the health bars are built. WhenInjectedInto keeps this Camera
            // binding from every other class.
            Container.Bind<UnityEngine.Camera>().FromMethod(_ => UnityEngine.Camera.main)
                .WhenInjectedInto<DamageSystem.HelthBar.HealthBarManager>();
            Container.BindInterfacesAndSelfTo<DamageSystem.HelthBar.HealthBarManager>().AsSingle();
            Container.BindInterfacesAndSelfTo<Survival.Windows.Panels.HudDamageManager>().AsSingle();
            Container.BindInterfacesAndSelfTo<EnemyNotificationSystem.Static.StaticENSManager>().AsSingle();
        }

        /// <summary>
        /// Unity calls this message on the installer's GameObject when the application quits,
        /// before OnDestroy, so subscribers such as SaveGameManager still run first.
        /// </summary>
        private void OnApplicationQuit()
        {
            // The null-conditional call skips the raise when nothing has subscribed.
            OnQuit?.Invoke();
        }

        private void OnDestroy()
        {
            // The static event outlives the scene. Clearing it drops handlers that belong to this
            // scene's objects, so a later Game scene does not invoke destroyed managers when the
            // game quits.
            OnQuit = null;
        }
    }
}

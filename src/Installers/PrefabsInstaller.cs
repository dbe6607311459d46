/*
 * Binds the game scene's inspector-assigned prefabs into the Zenject container. Most fields are UI
 * prefabs that pass through one of two generic helpers. Each helper deactivates the prefab asset,
 * lets only a per-type factory see the raw prefab, and binds the type itself to that factory as a
 * single instance. The two helpers differ only in which factory builds the instance. The remaining
 * prefabs (interactable view, wood chop, boat, inventory selecter, hook and fishing drawers, sun)
 * are bound directly with FromComponentInNewPrefab. InstallDescriptions is then called last.
 */
using Acme.Gui;
using Construct.Model;
using DamageSystem.HealthBar;
using DefaultNamespace.Survival.Islands.View;
using DefaultNamespace.Survival.Islands.View.Windows.View;
using EnemyNotificationSystem.Static;
using Markers;
using Other;
using Sirenix.OdinInspector;
using Survival;
using Survival.Controllers;
using Survival.Drawers;
using Survival.Map;
using Survival.Views;
using Survival.Views.Panels;
using Survival.Views.UIPanels;
using Survival.Views.UIView;
using Survival.Widgets;
using UnityEngine;
using Zenject;

namespace Installers
{
	[CreateAssetMenu(
		menuName = "Survival/Settings",
		fileName = "PrefabsInstaller")]
	public partial class PrefabsInstaller : ScriptableObjectInstaller<PrefabsInstaller>
	{
		/*GUI*/

		//Windows
		[SerializeField, FoldoutGroup("Windows"), Header("Windows")]
		private HudPanelView _hudPanel;

		[SerializeField, FoldoutGroup("Windows")]
		private UIBackpackView _backpack;

		[SerializeField, FoldoutGroup("Windows")]
		private UICraftingView _craftingView;

		[SerializeField, FoldoutGroup("Windows")]
		private UIHudQuestPanel _questPanel;

		[SerializeField, FoldoutGroup("Windows")]
		private UIUpdatesAnnounceView _updatesAnounce;

		[SerializeField, FoldoutGroup("Windows")]
		private UIHudMarkerView _hudMarker;

		[SerializeField, FoldoutGroup("Windows")]
		private UIHealthBarView _healthBar;

		[SerializeField, FoldoutGroup("Windows")]
		private UIPauseView _pause;

		[SerializeField, FoldoutGroup("Windows")]
		private UIThirstHungerAlertView _thirstHungerAlert;

		[SerializeField, FoldoutGroup("Windows")]
		private UIHpAlertView _hpAlertView;

		[SerializeField, FoldoutGroup("Windows")]
		private UIAlertPopup _alertPopup;

		[SerializeField, FoldoutGroup("Windows")]
		private YesNoPopup _yesNoPopup;

		[SerializeField, FoldoutGroup("Windows")]
		private UINotEnoughSpacePopup _notEnoughSpacePopup;

		[SerializeField, FoldoutGroup("Windows")]
		private UIStaticENSPanel _staticEnsPanel;

		[SerializeField, FoldoutGroup("Windows")]
		private UIAlertAttentionPopup _alertAttentionPopup;

		[SerializeField, FoldoutGroup("Windows")]
		private UIBackToRaftPopup _backToRaftPopup;
		
		[SerializeField, FoldoutGroup("Windows")]
		private UIExitFromGameView _exitFromGame;
		
		[SerializeField, FoldoutGroup("Windows")]
		private UIDoubleRewardView _doubleRewardView;
		
		[SerializeField, FoldoutGroup("Windows")]
		private UIDublonChestOpenView _dublonChestOpen;

		// Player Interface:
		[SerializeField, FoldoutGroup("Player Interface"), Header(" Player Interface ")]
		private UIHudControlsPanel _hudControls;

		[SerializeField, FoldoutGroup("Player Interface")]
		private UIHudDamagePanel _hudDamage;
		
		[SerializeField, FoldoutGroup("Player Interface")]
		private UIHudBeltPanel _hudBelt;
		
		[SerializeField, FoldoutGroup("Player Interface")]
		private UIHudStatusBar _statusHealthBar;
		
		// Panels:
		[SerializeField, FoldoutGroup("Panels"), Header("Panels")]
		private UIInventoryPanel _inventory;
		
		[SerializeField, FoldoutGroup("Panels")]
		private UIInventoryPanelExtendable _inventoryExtendable;
		
		[SerializeField, FoldoutGroup("Panels")]
		private UIDragItem _dragItem;
		
		[SerializeField, FoldoutGroup("Panels")]
		private UIChestPanel _chest;
		
		[SerializeField, FoldoutGroup("Panels")]
		private UIDropContainerPanel _dropContainer;
		
		[SerializeField, FoldoutGroup("Panels")]
		private UIDropContainerClosedPanel _dropContainerClosed;

		[SerializeField, FoldoutGroup("Panels")]
		private UIManufacturePanel _manufacture;
		
		[SerializeField, FoldoutGroup("Panels")]
		private UIFabricPanel _fabric;
		
		[SerializeField, FoldoutGroup("Panels")]
		private UICollectorPanel _collector;
		
		[SerializeField, FoldoutGroup("Panels")]
		private UIRecipesPanel _recipes;
		
		[SerializeField, FoldoutGroup("Panels")]
		private UICraftInfoPanel _craftInfo;
		
		[SerializeField, FoldoutGroup("Panels")]
		private UIInventoryInfoPanel _inventoryInfo;
		
		[SerializeField, FoldoutGroup("Panels")]
		private UIInventoryInfoPanelNEW _inventoryInfoNEW;

		[SerializeField, FoldoutGroup("Panels")]
		private UIChristmasPanel _christmas;


		[SerializeField, FoldoutGroup("Panels")] 
		private UIConsoleView _console;

		[SerializeField, FoldoutGroup("Panels")]
		private UIFishingBobber _fishingBobber;

		[SerializeField, FoldoutGroup("Drawers"), Header("Drawers")]
		private HookDrawer _hook;

		[SerializeField, FoldoutGroup("Drawers")]
		private FishingDrawer _fishing;

		[SerializeField, FoldoutGroup("Interactable"), Header("Interactable")]
		private InteractableInterface.View.InteractableView _interactableView;

		[SerializeField, FoldoutGroup("Interactable")]
		private InteractableSelecterInventory _inventorySelecter;

		[SerializeField, FoldoutGroup("Building"), Header("Building")]
		private WoodChop _woodChop;

		[SerializeField, FoldoutGroup("Map"), Header("Map")]
		private LocationsView _locationsView;
		
		[SerializeField, FoldoutGroup("Map")]
		private MapView _map;

		[SerializeField, FoldoutGroup("Panels")] 
		private UIRewardView _rewardView;
		
		// Island windows
		[SerializeField, FoldoutGroup("Island Windows"), Header("Island Windows")]
		private NoBoatWindow _noBoatWindow;
		
		[SerializeField, FoldoutGroup("Island Windows")]
		private SwimToIslandWindow _swimToIslandWindow;

		[SerializeField, FoldoutGroup("Island Windows")]
		private SwimIslandWindow _swimIslandWindow;

		[SerializeField, FoldoutGroup("Island Windows")]
		private Shading _shading;

		[SerializeField, FoldoutGroup("Island Windows")]
		private Boat _boat;

		[SerializeField]
		private Sun _sun;
		
		public override void InstallBindings()
		{
			// UiControllerFactory builds these four: the HUD panel, controls, damage and belt.
			// Every other window below goes through UiInterfaceFactory, so moving a type between
			// the two helpers changes which factory constructs it.
			BindControllWindow<HudPanelView>(_hudPanel);
			BindControllWindow<UIHudControlsPanel>(_hudControls);
			BindControllWindow<UIHudDamagePanel>(_hudDamage);
			BindControllWindow<UIHudBeltPanel>(_hudBelt);
			
			// Each helper call registers two bindings for its type. A type should therefore appear
			// in only one helper call, since a second call adds another AsSingle factory binding
			// and a plain request for T then finds more than one match.
			BindInterfaceWindow<UIUpdatesAnnounceView>(_updatesAnounce);
			BindInterfaceWindow<UIHudQuestPanel>(_questPanel);
			BindInterfaceWindow<UIHudMarkerView>(_hudMarker);
			BindInterfaceWindow<MapView>(_map);
			BindInterfaceWindow<UIDoubleRewardView>(_doubleRewardView);
			BindInterfaceWindow<UICraftingView>(_craftingView);
			BindInterfaceWindow<UIBackpackView>(_backpack);
			BindInterfaceWindow<UIPauseView>(_pause);
			BindInterfaceWindow<UIThirstHungerAlertView>(_thirstHungerAlert);
			BindInterfaceWindow<UIHpAlertView>(_hpAlertView);
			BindInterfaceWindow<UIAlertPopup>(_alertPopup);
			BindInterfaceWindow<YesNoPopup>(_yesNoPopup);
			BindInterfaceWindow<UINotEnoughSpacePopup>(_notEnoughSpacePopup);
			BindInterfaceWindow<UIStaticENSPanel>(_staticEnsPanel);
			BindInterfaceWindow<UIAlertAttentionPopup>(_alertAttentionPopup);
			BindInterfaceWindow<UIInventoryPanel>(_inventory);
			BindInterfaceWindow<UIInventoryPanelExtendable>(_inventoryExtendable);
			BindInterfaceWindow<UIDragItem>(_dragItem);
			BindInterfaceWindow<UIChestPanel>(_chest);
			BindInterfaceWindow<UIDropContainerPanel>(_dropContainer);
			BindInterfaceWindow<UIDropContainerClosedPanel>(_dropContainerClosed);
			BindInterfaceWindow<UIManufacturePanel>(_manufacture);
			BindInterfaceWindow<UICollectorPanel>(_collector);
			BindInterfaceWindow<UIFabricPanel>(_fabric);
			BindInterfaceWindow<UIRecipesPanel>(_recipes);
			BindInterfaceWindow<UICraftInfoPanel>(_craftInfo);
			BindInterfaceWindow<UIInventoryInfoPanel>(_inventoryInfo);
			BindInterfaceWindow<UIInventoryInfoPanelNEW>(_inventoryInfoNEW);
			BindInterfaceWindow<UIChristmasPanel>(_christmas);
			BindInterfaceWindow<UIDublonChestOpenView>(_dublonChestOpen);
			BindInterfaceWindow<UIFishingBobber>(_fishingBobber);
			BindInterfaceWindow<UIHudStatusBar>(_statusHealthBar);
			BindInterfaceWindow<UIHealthBarView>(_healthBar);
			BindInterfaceWindow<UIConsoleView>(_console);
			BindInterfaceWindow<LocationsView>(_locationsView);
			BindInterfaceWindow<UIRewardView>(_rewardView);
			BindInterfaceWindow<UIBackToRaftPopup>(_backToRaftPopup);
			BindInterfaceWindow<UIExitFromGameView>(_exitFromGame);
			
			BindInterfaceWindow<NoBoatWindow>(_noBoatWindow);
			BindInterfaceWindow<SwimToIslandWindow>(_swimToIslandWindow);
			BindInterfaceWindow<SwimIslandWindow>(_swimIslandWindow);

			// With FromComponentInNewPrefab and AsSingle, the prefab is instantiated once, when
			// the type is first resolved, and every consumer gets that same component. Unlike the
			// helper-bound windows, these prefab assets are not deactivated first.
			Container
				.Bind<InteractableInterface.View.InteractableView>()
				.FromComponentInNewPrefab(_interactableView)
				.AsSingle();

			Container
				.Bind<WoodChop>()
				.FromComponentInNewPrefab(_woodChop)
				.AsSingle();
			
			Container
				.Bind<Boat>()
				.FromComponentInNewPrefab(_boat)
				.AsSingle();
			
			// Shading sits among the plain prefab bindings but uses the interface-window helper.
			// Its prefab is therefore deactivated, and UiInterfaceFactory<Shading> builds it.
			BindInterfaceWindow<Shading>(_shading);
			
			Container
				.Bind<InteractableSelecterInventory>()
				.FromComponentInNewPrefab(_inventorySelecter).AsSingle();

			Container
				.Bind<HookDrawer>()
				.FromComponentInNewPrefab(_hook).AsSingle();
			
			Container
				.Bind<FishingDrawer>()
				.FromComponentInNewPrefab(_fishing).AsSingle();
			
			// BindInterfacesAndSelfTo also binds each interface Sun implements, so the container
			// drives Zenject lifecycle interfaces such as IInitializable or ITickable if Sun has
			// them. NonLazy instantiates the prefab when the container starts, even if nothing
			// injects Sun.
			Container
				.BindInterfacesAndSelfTo<Sun>()
				.FromComponentInNewPrefab(_sun)
				.AsSingle()
				.NonLazy();

			InstallDescriptions();
		}

		/// <summary>
		/// The constraint is UnityEngine.Object, so non-component assets are accepted too. Only
		/// MonoBehaviour prefabs get their GameObject deactivated.
		/// </summary>
		private void BindControllWindow<T>(T prefab)
			where T : Object
		{
			// Unity copies the active flag when instantiating, so a deactivated asset yields
			// inactive copies whose Awake and OnEnable wait until something activates them. A null
			// field fails the is test, skips this step, and the factory later receives null.
			if (prefab is MonoBehaviour)
				(prefab as MonoBehaviour).gameObject.SetActive(false);

			// WhenInjectedInto restricts this raw-prefab binding to UiControllerFactory<T>.
			// Without it, the binding would compete with the next one for every consumer of T.
			Container
				.Bind<T>()
				.FromMethod(x => prefab)
				.WhenInjectedInto<UiControllerFactory<T>>();

			// Every other request for T gets the one instance the factory creates on first
			// resolve, cached by AsSingle.
			Container
				.Bind<T>()
				.FromFactory<UiControllerFactory<T>>()
				.AsSingle();
		}

		/// <summary>
		/// This works the same as BindControllWindow, except that UiInterfaceFactory&lt;T&gt;
		/// produces the instance.
		/// </summary>
		private void BindInterfaceWindow<T>(T prefab)
			where T : Object
		{
			if (prefab is MonoBehaviour)
				(prefab as MonoBehaviour).gameObject.SetActive(false);

			Container
				.Bind<T>()
				.FromMethod(x => prefab)
				.WhenInjectedInto<UiInterfaceFactory<T>>();
			
			Container
				.Bind<T>()
				.FromFactory<UiInterfaceFactory<T>>()
				.AsSingle();
		}
	}
}

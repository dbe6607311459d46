/*
 * Installs the map scene's dependencies into the Zenject container as a ScriptableObject asset. UI
 * window prefabs go through a factory-backed helper. The side, event and camera panels are created
 * from their prefabs once, on first use. The locations database and side-panel settings are bound
 * as the assets themselves, and AudioPlayer is found among existing scene objects. Every location
 * prefab in the database is instantiated right away during installation, not lazily.
 */
using Acme.Gui;
using Acme.Helpers;
using Other;
using Sirenix.OdinInspector;
using Survival.Map;
using Survival.Views;
using Survival.Views.UIPanels;
using Survival.Views.UIView;
using UnityEngine;
using Zenject;


namespace Installers
{
	// Creating new Scriptable Object:
	[CreateAssetMenu(
		menuName = "Settings/Map",
		fileName = "MapSettings")]

	public partial class MapSettings : ScriptableObjectInstaller
	{
		[SerializeField]
		private SidePanel _sidePanel;

		[SerializeField]
		private EventPanel _eventPanel;
		
		[SerializeField]
		private CameraPanel _mapCamPanel;

		[SerializeField]
		private LocationsDb _dataBase;

		[SerializeField]
		private SidePanelManager.Settings _side;

		// The map's windows, made under the scene's UIHudInterface as PrefabsInstaller makes the raft's.
		[SerializeField, FoldoutGroup("Windows")]
		private MapView _map;

		[SerializeField, FoldoutGroup("Windows")]
		private LocationsView _locationsView;

		[SerializeField, FoldoutGroup("Windows")]
		private UIRewardView _rewardView;

		[SerializeField, FoldoutGroup("Windows")]
		private UIUpdatesAnnounceView _updatesAnounce;

		[SerializeField, FoldoutGroup("Windows")]
		private UIPauseView _pause;

		[SerializeField, FoldoutGroup("Windows")]
		private UIExitFromGameView _exitFromGame;

		public override void InstallBindings()
		{
			BindInterfaceWindow(_map);
			BindInterfaceWindow(_locationsView);
			BindInterfaceWindow(_rewardView);
			BindInterfaceWindow(_updatesAnounce);
			BindInterfaceWindow(_pause);
			BindInterfaceWindow(_exitFromGame);

			Container
				.Bind<SidePanel>()
				.FromComponentInNewPrefab(_sidePanel)
				.AsSingle();
			
			Container
				.Bind<EventPanel>()
				.FromComponentInNewPrefab(_eventPanel)
				.AsSingle();
			
			Container
				.Bind<CameraPanel>()
				.FromComponentInNewPrefab(_mapCamPanel)
				.AsSingle();

			
			Container.BindInstance<LocationsDb>(_dataBase);
			Container.BindInstance<SidePanelManager.Settings>(_side);

			// FromComponentInHierarchy looks for an AudioPlayer already present in the scene when
			// it is first resolved; if none exists, that resolve fails.
			Container.Bind<AudioPlayer>()
				.FromComponentInHierarchy()
				.AsSingle();

			// Each location is created and bound under its own Uid, so consumers ask for a
			// LocationView by id. Uids should be distinct, because two bindings with one id make a
			// single lookup by that id ambiguous.
			foreach (var locationPrefab in _dataBase.Locations)
			{
				GameObject go = Container.InstantiatePrefab(locationPrefab);
				LocationView location = go.GetComponent<LocationView>();
				var uid = location.Uid;
				Container.Bind<LocationView>().WithId(uid)
					.FromInstance(go.GetComponent<LocationView>()).AsCached();
				// The instance is activated only after its binding has been registered.
				go.Activate();
			}
		}

		/// <summary>
		/// Deactivating the prefab asset makes copies start inactive. The first binding hands the
		/// raw prefab only to UiInterfaceFactory&lt;T&gt;. The second makes every other request for
		/// T return the factory's single cached product.
		/// </summary>
		private void BindInterfaceWindow<T>(T prefab) where T : MonoBehaviour
		{
			prefab.gameObject.SetActive(false);
			Container.Bind<T>().FromMethod(x => prefab).WhenInjectedInto<UiInterfaceFactory<T>>();
			Container.Bind<T>().FromFactory<UiInterfaceFactory<T>>().AsSingle();
		}
	}
}

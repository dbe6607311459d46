using Acme.Helpers;
using Other;
using Sirenix.OdinInspector;
using Survival.Map;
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

		public override void InstallBindings()
		{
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

			Container.Bind<AudioPlayer>()
				.FromComponentInHierarchy()
				.AsSingle();

			foreach (var locationPrefab in _dataBase.Locations)
			{
				GameObject go = Container.InstantiatePrefab(locationPrefab);
				LocationView location = go.GetComponent<LocationView>();
				var uid = location.Uid;
				Container.Bind<LocationView>().WithId(uid)
					.FromInstance(go.GetComponent<LocationView>()).AsCached();
				go.Activate();
			}
		}
	}
}

using Acme.AbTest;
using Acme.Joys;
using Construct.Model;
using Construct.Model.Coordinates;
using DefaultNamespace.Survival.Ai.Enemy;
using DefaultNamespace.Survival.Islands;
using Quests;
using Setting.ScriptableObject;
using Survival;
using Survival.Activities.Boat;
using Survival.Activities.Pickup;
using Survival.Activities.PickupContainer;
using Survival.Activities.Station;
using Survival.Ai.Vehicles;
using Survival.Components;
using Survival.Controllers;
using Survival.Drag;
using Survival.Models;
using Survival.Ux;
using Survival.Weapon.Models;
using Things.Models;
using Things.ScriptableObject;
using UnityEngine;
using UnityEngine.Audio;
using Zenject;

namespace Installers
{
    [CreateAssetMenu(fileName = "SurvivalSettings", menuName = "Settings/Survival Settings", order = 0)]
    public partial class SurvivalSettingsInstaller : ScriptableObjectInstaller<SurvivalSettingsInstaller>
    {
        [Inject]
        private AbTestManager _abTest;
        
        [Header("Player")] 
        [SerializeField] 
        private JoysPlayerSettings _player;

        [Header("Buildings")] 
        [SerializeField] 
        private Settings _construction;

        [Header("Floating")] [SerializeField] private FloatingItemsManager.Settings _floating;
        [SerializeField] private PickableSpawner.Settings _spawner;
        [SerializeField] private AudioMixer _mixer;

        [Header("Raycaster")]
        [SerializeField] private Pickup.Settings _pickupSettings;

        [SerializeField] private Station.Settings _stationSettings;
        [SerializeField] private Boat.Settings _boatSettings;
        [SerializeField] private PickupContainer.Settings _pickupContainerSettings;

        public Items Items => _items;
        public Constructions Buildings => _constructions;
        public Stations Stations => _stations;

        public override void InstallBindings()
        {
            Container.BindInstance(_enemyModels);
            Container.BindInstance(_modelVehicles);
            Container.BindInstance(_modelsEnemy);
            Container.BindInstance(_islandPrefabs);
            Container.BindInstance(_playerLevels);
         
            Container.BindInstance(_motion);
            Container.BindInstance(_startIngredient);
            Container.BindInstance(_abTest.GetGroupData<QuestsDatabase>(_questsData));
            
            Container.BindInstance(_player);
            Container.BindInstance(_backpackSettings);
            
            Container.BindInstance(_construction);
            Container.BindInstance(_constructions);

            Container.BindInstance(_armsData);
            Container.BindInstance(_pickables);
            Container.BindInstance(_resources);
            Container.BindInstance(_stations);

            Container.BindInstance(_floating);

            Container.Bind<PoolManager>().FromComponentInNewPrefab(_pool).AsSingle();

            Container.BindInstance(_generator);
            Container.Bind<IPrefabProvider>().FromInstance(_itemPrefabs).AsSingle();
            Container.BindInstance(_spawner);
            Container.BindInstance(_mixer);
            
            Container.BindInstance(_pickupSettings);
            Container.BindInstance(_pickupContainerSettings);
            Container.BindInstance(_stationSettings);
            Container.BindInstance(_boatSettings);
            
            Container.BindInstance(_worldTime);
            Container.BindInstance(_graphics);
            Container.BindInstance(_descriptionBase);
            Container.BindInstance(_christmasGifts);
            Container.BindInstance(_eventParams);
            Container.BindInstance(_weaponModels);
            Container.BindInstance(_dropContainers);
            Container.BindInstance(_islandsEnvironment);
            

            foreach (var setting in _statusesSettings.Settings)
                Container.BindInstance(new Status(setting));

            _stations.Inject(_items);
        }
    }
}

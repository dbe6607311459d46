/*
 * Holds references to the game's survival settings assets, set in the inspector, and registers
 * them in the Zenject container so other classes can inject them. Most fields are bound as they
 * are, under their own type. The exceptions are the pool prefab, which is instantiated; the item
 * prefabs, which are bound through an interface; the quest database, which is chosen by A/B test
 * group; and the status settings, which are turned into Status objects. The injected AbTestManager
 * must be filled before InstallBindings runs, and the last step passes the items asset straight to
 * the stations asset.
 */
using Acme.AbTest;
using Acme.Joys;
using Construct.Model;
using static Construct.Model.Coordinates;
using DefaultNamespace.Survival.Ai.Enemy;
using DefaultNamespace.Survival.Islands;
using Quests;
using Other.ScriptableObject;
using Setting.ScriptableObject;
using Survival;
using Boat = DefaultNamespace.Survival.Islands.View.Boat;
using Pickup = Survival.Activities.Pickup;
using PickupContainer = Survival.Activities.PickupContainer;
using Station = Survival.Activities.Station;
using Survival.Ai.Vehicles;
using Survival.Components;
using Survival.Controllers;
using Survival.Drag;
using Survival.Models;
using Survival.Ux;
using Survival.Weapon.Models;
using Things.Models;
using UnityEngine;
using UnityEngine.Audio;
using Zenject;

namespace Installers
{
    [CreateAssetMenu(fileName = "SurvivalSettings", menuName = "Settings/Survival Settings", order = 0)]
    public partial class SurvivalSettingsInstaller : ScriptableObjectInstaller<SurvivalSettingsInstaller>
    {
        /// <summary>
        /// The container fills this before InstallBindings runs. The quest database selection
        /// dereferences it, so a missing AbTestManager binding fails there.
        /// </summary>
        [Inject]
        private AbTestManager _abTest;
        
        [Header("Player")] 
        [SerializeField] 
        private JoysPlayerSettings _player;
        /// <summary>
        /// Not bound itself; InstallBindings only reads its Settings list to create one Status per
        /// entry.
        /// </summary>
        [SerializeField] private StatusesSettings _statusesSettings;
        [SerializeField] private PlayerLevels _playerLevels;
        [SerializeField] private MovementControllerSettings _motion;
        [SerializeField] private WorldTime _worldTime;
        [SerializeField] private GraphicsSetting _graphics;
        [SerializeField] private EventParams _eventParams;
        /// <summary>
        /// Holds one database per test group; this installer binds only the one returned by the A/B
        /// manager.
        /// </summary>
        [SerializeField] private QuestsDatabase[] _questsData;
        [SerializeField] private DescriptionBase _descriptionBase;
        [SerializeField] private ExtendableBackpackSettings _backpackSettings;
        [SerializeField] private Items _items;
        [SerializeField] private StartIngridients _startIngredient;

        [Header("Buildings")] 
        [SerializeField] 
        private Settings _construction;
        [SerializeField] private Constructions _constructions;
        [SerializeField] private Stations _stations;
        [SerializeField] private ChristmasGifts _christmasGifts;

        [Header("Floating")] [SerializeField] private FloatingItemsManager.Settings _floating;
        [SerializeField] private PickableSpawner.Settings _spawner;
        /// <summary>
        /// A prefab, not a live object; the binding below instantiates it.
        /// </summary>
        [SerializeField] private PoolManager _pool;
        [SerializeField] private ItemGenerator _generator;
        /// <summary>
        /// This installer binds it only under IPrefabProvider, so it cannot be injected as
        /// ItemPrefabs from here.
        /// </summary>
        [SerializeField] private ItemPrefabs _itemPrefabs;
        [SerializeField] private Pickables _pickables;
        [SerializeField] private ArmsData _armsData;
        [SerializeField] private WeaponModels _weaponModels;
        [SerializeField] private ResourcesDataBase _resources;
        [SerializeField] private AudioMixer _mixer;

        [Header("Raycaster")]
        [SerializeField] private Pickup.Settings _pickupSettings;

        [SerializeField] private Station.Settings _stationSettings;
        [SerializeField] private Boat.Settings _boatSettings;
        [SerializeField] private PickupContainer.Settings _pickupContainerSettings;

        [Header("Enemies")]
        [SerializeField] private EnemyModels _enemyModels;
        [SerializeField] private UIModelEnemy _modelsEnemy;
        [SerializeField] private ModelVehicles _modelVehicles;

        [Header("Loot and islands")]
        [SerializeField] private Survival.Models.DropContainers _dropContainers;
        [SerializeField] private IslandPrefabs _islandPrefabs;
        [SerializeField] private IslandsEnvironmentObjects _islandsEnvironment;

        /// <summary>
        /// Expose these three assets to code that holds the installer asset, without going through
        /// the container.
        /// </summary>
        public Items Items => _items;
        public Constructions Buildings => _constructions;
        public Stations Stations => _stations;

        /// <summary>
        /// Each BindInstance registers the serialized object under its concrete type, so classes in
        /// this container can take it as a constructor or [Inject] dependency. The bindings are
        /// only declared here and resolved later, except the final Inject call, which acts
        /// immediately.
        /// </summary>
        public override void InstallBindings()
        {
            Container.BindInstance(_enemyModels);
            Container.BindInstance(_modelVehicles);
            Container.BindInstance(_modelsEnemy);
            Container.BindInstance(_islandPrefabs);
            Container.BindInstance(_playerLevels);
         
            Container.BindInstance(_motion);
            Container.BindInstance(_startIngredient);
            // GetGroupData picks one entry of the quest database array for the current test group,
            // and that single database is what consumers of QuestsDatabase receive.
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

            // Instantiates the pool prefab and binds its PoolManager component; AsSingle keeps
            // that one instance shared by every consumer.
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
            

            // Each entry becomes its own Status bound under the same type, so with two or more
            // entries a consumer must inject Status as a list. A null Settings collection throws
            // here.
            foreach (var setting in _statusesSettings.Settings)
                Container.BindInstance(new Status(setting));

            // Runs during installation, not on resolve: it hands the items asset directly to the
            // stations asset instead of through the container.
            _stations.Inject(_items);
        }
    }
}

/*
 * Spawns construction prefabs from sections and tracks them as live instances keyed by section
 * uid. Each spawn also registers its section with the Building grid. The instance list is saved to
 * the data service under "Builder.Data", or under a tutorial key, and rebuilt from it. Placing
 * goes through the public Create, which checks the grid cell and saves. Load, LoadTutorial and
 * LoadWithRename create a new container, spawn saved sections under it through Create(Section,
 * Construction), and, except for LoadWithRename, enable saving. Removing an object cascades to
 * neighbouring sections that no longer have support.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Acme.Cloud.DataService.Interfaces;
using Acme.Helpers;
using Construct.Intereface;
using Markers.Models;
using Markers.Signals;
using Quests;
using Survival.Components;
using Survival.Controllers;
using Survival.Models;
using Survival.Windows;
using Survival.Signals;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;

namespace Construct.Model
{
    public partial class Builder
    {
        /// <summary>
        /// Tag given to every spawned instance.
        /// </summary>
        private const string _builTag = "Build";
        /// <summary>
        /// Unity layer index applied to instances that carry a UIStationComponent.
        /// </summary>
        private const int _layerStation = 19;

        private readonly Building _building;
        private readonly DiContainer _diContainer;
        private readonly StationManager _stationManager;
        private readonly Coordinates _coordinates;
        private readonly ListenMarker _listenMarker;
        private readonly UnlistenMarker _unlistenMarker;
        private readonly EventMessage _eventMessage;
        private readonly PlayerManager _playerManager;
        private readonly QuestManager _questManager;
        private readonly IDataService _dataService;
        private readonly TutorialManager _tutorialManager;
        private readonly Constructions _constructions;
        private readonly Stations _stations;
        private readonly WoodChop _woodChop;
        /// <summary>
        /// Live instances keyed by section uid; this key set drives guid collision checks, saving,
        /// support cascades and lookups.
        /// </summary>
        private readonly Dictionary<string, ConstructionInstance> _instances;
        private readonly Dictionary<string, ConstructionInstance> _instancesFromTutor;

        /// <summary>
        /// Parent transform for spawned objects; each call to CreateParent replaces it with a new
        /// root object.
        /// </summary>
        private Transform _container;

        /// <summary>
        /// Stays false until Load or LoadTutorial finishes, so Save and SaveTutorial do nothing
        /// before then.
        /// </summary>
        private bool _loaded;
        /// <summary>
        /// Recomputed on every spawn as the farthest instance distance from the world origin plus
        /// 6; removals do not refresh it.
        /// </summary>
        private float _recommendedRadiusForShark;
        /// <summary>
        /// When set, RemoveObject unsubscribes this marker as the Boat construction is removed.
        /// </summary>
        private Marker _boatMarker;

        public Builder(
            Building building, 
            IDataService dataService, 
            Constructions constructions, 
            DiContainer diContainer, 
            StationManager stationManager, 
            Coordinates coordinates, 
            QuestManager questManager,
            EventMessage eventMessage,
            PlayerManager playerManager,
            Stations stations,
            WoodChop woodChop,
            ListenMarker listenMarker,
            TutorialManager tutorialManager,
            UnlistenMarker unlistenMarker)
        {
            _instances = new Dictionary<string, ConstructionInstance>();
            _instancesFromTutor = new Dictionary<string, ConstructionInstance>();
            _building = building;
            _dataService = dataService;
            _constructions = constructions;
            _diContainer = diContainer;
            _stationManager = stationManager;
            _coordinates = coordinates;
            _stations = stations;
            _woodChop = woodChop;
            _listenMarker = listenMarker;
            _unlistenMarker = unlistenMarker;
            _questManager = questManager;
            _eventMessage = eventMessage;
            _playerManager = playerManager;
            _tutorialManager = tutorialManager;
        }

        /// <summary>
        /// Places a construction at a world position, or returns null without registering anything
        /// when the grid cell for that placement is occupied. The position is snapped to a grid
        /// location, wrapped in a new Section, spawned through the section overload, and then
        /// saved.
        /// </summary>
        public ConstructionInstance Create(Construction construction, Air placement, Vector3 position, Quaternion rotation)
        {
            if (!_building.IsEmpty(position, placement))
            {
                return null;
            }

            Location location = _coordinates.ToGrid(position);
            Section section = new Section(location, placement, construction.Uid, position, rotation);
            ConstructionInstance instance = Create(section, construction);

            // When the spawned object sits on layer 10, the first ColliderBarrier instance found
            // is removed.
            if (instance.gameObject.layer == 10)
            {
                RemoveColliderBarier();
            }

            // Saving after the spawn includes the new section; before any load this call does
            // nothing.
            Save();

            return instance;
        }

        /// <summary>
        /// Shared by placement and every load path. Regenerates the section guid until it is not
        /// already a key in _instances, because the Dictionary.Add in Instantiate would throw on a
        /// duplicate. The section is registered with the grid before the object exists.
        /// </summary>
        public ConstructionInstance Create(Section section, Construction construction)
        {
            if (section == null)
            {
                throw new NullReferenceException($"Can't add null section construction: {construction.Uid}");
            }

            while (_instances.ContainsKey(section.Uid))
            {
                section.GenerateGuid();
            }

            _building.Add(section);
            return Instantiate(section, construction);
        }

        /// <summary>
        /// Spawns the prefab under the container at the section position, using only a yaw of
        /// section.Angle, and multiplies its scale by the construction scale. A
        /// ConstructionInstance component bound to the section is added and dependencies are
        /// injected into the whole GameObject.
        /// </summary>
        private ConstructionInstance Instantiate(Section section, Construction construction)
        {
            GameObject gameObject = UnityEngine.Object.Instantiate(construction.Prefab, section.Position, Quaternion.Euler(0f, section.Angle, 0f), _container);
            gameObject.transform.localScale *= construction.Scale;
            ConstructionInstance instance = gameObject.AddComponent<ConstructionInstance>().Set(section);
            // Injection comes after AddComponent so that the freshly added ConstructionInstance is
            // injected along with the prefab components.
            _diContainer.InjectGameObject(gameObject);
            instance.tag = _builTag;

            UIStationComponent stationComponent = instance.GetComponent<UIStationComponent>();
            if (stationComponent != null)
            {
                instance.gameObject.layer = _layerStation;

                // The station uid becomes the prefab station uid, a dot, and the section uid. For
                // example, "Furnace" and section "abc" give "Furnace.abc", so each copy of a
                // station gets its own station data. The collector, if any, uses the same uid.
                var uid = $"{stationComponent.Uid}.{section.Uid}";
                stationComponent.Uid = uid;
                _stationManager.InitializeStation(stationComponent);
                var collector = instance.GetComponent<CollectorController>();
                if (collector != null)
                {
                    collector.Uid = uid;
                }

                ChristmasTreeView christmasTreeView = instance.GetComponent<ChristmasTreeView>();
                if (christmasTreeView != null)
                {
                    // For each ingredient of the station's first recipe, shows slot i when input
                    // cell i holds at least the required amount. For example, amounts [3,2]
                    // against quantities [3,1] show only slot 0. Input cells are matched to
                    // ingredients by index.
                    StationInstance stationIns = _stationManager.FindInstance(stationComponent.Uid);

                    for (int i = 0; i < stationIns.Recipes[0].Consume.Length; i++)
                    {
                        if (stationIns.StorageInput.Cells[i].Quantity >= stationIns.Recipes[0].Consume[i].Amount)
                        {
                            christmasTreeView.Show(i);
                        }
                    }
                }
            }

            // Add throws on a duplicate key; the guid loop in the caller keeps keys unique.
            _instances.Add(instance.Uid, instance);

            // While the tutorial is unfinished and quest "Tutorial05" has started, every spawn
            // fires the CookFish start event.
            if (!_playerManager.GetPlayerJson().IsDoneTutorial)
            {
                if (_questManager.Started.Exists(p => p.Uid == "Tutorial05"))
                {
                    _eventMessage.Fire("CookFish", EventMessageType.Start);
                }
            }

            // For example, a farthest instance at distance 10 gives a radius of 16.
            _recommendedRadiusForShark = MostDistantConstruction() + 6;

            return instance;
        }

        private void InitialiazeMarkerForBoat(GameObject gameObject)
        {
            _boatMarker = new Marker($@"Boat{gameObject.GetInstanceID()}", "boat", gameObject.transform.position + Vector3.up, 5f, onClick: null);
            _listenMarker.Fire(_boatMarker);
        }

        /// <summary>
        /// The bool cast uses Unity's destroyed-object check, so a uid whose GameObject was
        /// destroyed counts as not built.
        /// </summary>
        public bool IsBuilt(string uid)
        {
            return _instances.TryGetValue(uid, out var instance) && (bool) instance;
        }

        /// <summary>
        /// Linear scan that returns true as soon as any live instance has this element name.
        /// </summary>
        public bool IsItemAlreadyBuilded(string element)
        {
            foreach (var currentInstance in _instances)
            {
                if (currentInstance.Value.Element.Equals(element))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Scans only the input storage of every station instance for a thing whose uid matches.
        /// Stations without a registered instance, storage or cells are skipped.
        /// </summary>
        public bool IsItemInChest(string element)
        {
            foreach (KeyValuePair<string,ConstructionInstance> entry in _instances)
            {
                ConstructionInstance construtctionInstance = entry.Value;
                UIStationComponent stationComponent = construtctionInstance.gameObject.GetComponent<UIStationComponent>();
                if (stationComponent != null)
                {
                    StationInstance stationIns = _stationManager.FindInstance(stationComponent.Uid);
                    if (stationIns == null || stationIns.StorageInput == null || stationIns.StorageInput.Cells == null)
                    {
                        continue;
                    }

                    var storage = stationIns.StorageInput;
                    for (int i = 0; i < storage.Cells.Length; i++)
                    {
                        if (storage.Cells[i].Thing != null)
                        {
                            if (storage.Cells[i].Thing.Uid.Uid == element)
                            {
                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }
        
        /// <summary>
        /// Rewrites the whole stored object with the section of every live instance, in dictionary
        /// enumeration order.
        /// </summary>
        public void Save()
        {
            if (!_loaded)
            {
                return;
            }

            BuilderJson json = new BuilderJson();

            foreach (var instance in _instances)
            {
                json.Sections.Add(instance.Value.Section);
            }
            
            _dataService.SetObject("Builder.Data", json);
        }

        /// <summary>
        /// Stores only the first Bonfire and the first RainCatcher met in enumeration order, and
        /// drops every other instance. For example, two bonfires and a wall save a single bonfire
        /// section.
        /// </summary>
        public void SaveTutorial()
        {
            if (!_loaded)
            {
                return;
            }

            BuilderJson json = new BuilderJson();

            Dictionary<string, int> counter = new Dictionary<string, int>();
            // Both counters are seeded so the indexer read below never misses a key.
            counter["Bonfire"] = 0;
            counter["RainCatcher"] = 0;

            foreach (var instance in _instances)
            {
                if (instance.Value.Element == "Bonfire" || instance.Value.Element == "RainCatcher")
                {
                    if (counter[instance.Value.Element] < 1)
                    {
                        json.Sections.Add(instance.Value.Section);
                    }

                    counter[instance.Value.Element] += 1;

                }
               
            }

            _dataService.SetObject("Builder.DataTutorial", json);
        }

        /// <summary>
        /// Creates a new root each call; an earlier container is left in the scene here.
        /// </summary>
        private void CreateParent()
        {
            _container = new GameObject("Construction").transform;
            _container.tag = "BuildFoundation";
        }

        /// <summary>
        /// Rebuilds instances from "Builder.Data". It returns early in the Map, Splash and GameOver
        /// scenes, in which case saving stays disabled.
        /// </summary>
        public void Load()
        {
            if (SceneManager.GetActiveScene().name == "Map" || SceneManager.GetActiveScene().name == "Splash" || SceneManager.GetActiveScene().name == "GameOver")
            {
                return;
            }

            if (_instances != null)
            {
                _instances.Clear();
            }

            CreateParent();
            BuilderJson json = _dataService.GetObject<BuilderJson>("Builder.Data");
            
            if (json != null)
            {
                _container.DestroyChildren();

                foreach (Section section in json.Sections)
                {
                    // Legacy short element names are mapped to the wooden prefab ids before the
                    // lookup.
                    switch (section.Element)
                    {
                        case "Wall":
                            section.Element = "WoodenWall";
                            break;
                        case "Fence":
                            section.Element = "WoodenFence";
                            break;
                        case "Foundation":
                            section.Element = "WoodenFoundation";
                            break;
                    }

                    

                    // Elements with no matching construction are skipped silently. While
                    // CurrentTutorial returns 8, the Boat is not recreated.
                    if (_constructions.FindSafe(section.Element, out var element))
                    {
                        if (_tutorialManager.CurrentTutorial() == 8 && element.Uid == "Boat")
                        {
                            continue;
                        }
                        Create(section, element);

                    }
                }
            }

            // Saving is enabled only after all saved sections have been spawned.
            _loaded = true;

            // Constructions are shown only when the active scene is "Game".
            _woodChop.ShowConstructions(
                SceneManager.GetActiveScene().name == "Game");
            RemoveUnnecessaryBuilding();
        }

        private void RemoveUnnecessaryBuilding()
        {
            // These names are looked up as instance keys, and each one present is removed through
            // RemoveObject.
            string[] seasonalBuildingUids = {"HalloweenPumpkin", "HalloweenStation", "ChristmasTreeStation"};

            foreach (var uid in seasonalBuildingUids)
            {
                if (_instances.ContainsKey(uid))
                {
                    RemoveObject(uid);
                }
            }
        }

        /// <summary>
        /// Loads the tutorial snapshot written by SaveTutorial. Unlike Load, it neither checks the
        /// scene nor clears existing instances.
        /// </summary>
        public void LoadTutorial()
        {
            CreateParent();
            BuilderJson json = _dataService.GetObject<BuilderJson>("Builder.DataTutorial");

            if (json != null)
            {
                _container.DestroyChildren();

                foreach (Section section in json.Sections)
                {
                    if (_constructions.FindSafe(section.Element, out var element))
                    {
                        Create(section, element);
                    }
                }
            }

            _loaded = true;
        }

        /// <summary>
        /// Destroys every current instance and removes its section from the grid. It then respawns
        /// only the non-station sections from saved data, each with a fresh guid. The returned data
        /// still holds the station sections, which RenameAllStationDublicate spawns afterwards.
        /// </summary>
        public BuilderJson RenameAllStructures()
        {
            List<Renamed> newValues = new List<Renamed>();
            BuilderJson data = _dataService.GetObject<BuilderJson>("Builder.Data");

            if (data != null)
            {
                _container.DestroyChildren();
                foreach (var instance in _instances.Values)
                {
                    _building.Remove(instance.Section);
                }

                _instances.Clear();

                foreach (Section section in data.Sections)
                {
                    switch (section.Element)                     //имена что хранятся в джсоне другие чем те что на префабах
                    {
                        case "Wall":
                            section.Element = "WoodenWall";
                            break;
                        case "Fence":
                            section.Element = "WoodenFence";
                            break;
                        case "Foundation":
                            section.Element = "WoodenFoundation";
                            break;
                    }

                    // A section counts as a station when its element equals the uid of an entry in
                    // the Stations list.
                    if (_stations.List.FirstOrDefault(f => f.Uid == section.Element) == null)
                    {
                        // The guid changes at least once, then again until it is unused among live
                        // instances.
                        section.GenerateGuid();

                        while (_instances.ContainsKey(section.Uid))
                        {
                            section.GenerateGuid();
                        }

                        if (_constructions.FindSafe(section.Element, out var element))
                        {
                            Create(section, element);
                            Debug.Log($"[Builder] Section spawn {section.Uid} {section.Element}");
                        }
                    }
                }
            }
            return data;
        }

        /// <summary>
        /// Spawns every station section from the given data. When several sections share a uid, all
        /// but the first get new guids that are unused in _instances. For example, three sections
        /// with uid "a" leave the first as "a" and re-key the other two. The sections are edited in
        /// place, so a duplicate reached later by the outer loop already carries its new uid.
        /// </summary>
        public void RenameAllStationDublicate(BuilderJson data)
        {
            if (data != null)
            {
                foreach (Section section in data.Sections)
                {

                    if (_stations.List.FirstOrDefault(f => f.Uid == section.Element) != null)
                    {
                        var dubliSection = data.Sections.FindAll(f => f.Uid == section.Uid);
                        if (dubliSection.Count > 1)
                        {
                            for (int i = 1; i < dubliSection.Count; i++)
                            {
                                dubliSection[i].GenerateGuid();

                                while (_instances.ContainsKey(dubliSection[i].Uid))
                                {
                                    dubliSection[i].GenerateGuid();
                                }
                            }
                        }

                        if (_constructions.FindSafe(section.Element, out var element))
                        {
                            Create(section, element);
                            Debug.Log($"[Builder] Section spawn {section.Uid} {section.Element}");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Spawns every saved section with a fresh guid. For station sections it returns old and
        /// new uid pairs, so data keyed by the old station uid can be re-keyed. It does not set
        /// _loaded, so saving stays disabled unless another load runs.
        /// </summary>
        public List<Renamed> LoadWithRename()
        {
            CreateParent();
            List<Renamed> newValues = new List<Renamed>();
            BuilderJson data = _dataService.GetObject<BuilderJson>("Builder.Data");

            if (data != null)
            {
                _container.DestroyChildren();

                foreach (Section section in data.Sections)
                {
                    switch (section.Element)                     //имена что хранятся в джсоне другие чем те что на префабах
                    {
                        case "Wall":
                            section.Element = "WoodenWall";
                            break;
                        case "Fence":
                            section.Element = "WoodenFence";
                            break;
                        case "Foundation":
                            section.Element = "WoodenFoundation";
                            break;
                    }
                    
                    // The old uid is captured before regeneration so the pair can be recorded.
                    var oldUid = section.Uid;
                    section.GenerateGuid();
                    
                    while (_instances.ContainsKey(section.Uid))
                    {
                        section.GenerateGuid();
                    }

                    if (_stations.List.FirstOrDefault(f => f.Uid == section.Element) != null)
                    {
                        newValues.Add(new Renamed() { NewUid =section.Uid, OldUid = oldUid });
                    }

                    if (_constructions.FindSafe(section.Element, out var element))
                    {
                        Create(section, element);
                    }
                }
            }

            return newValues;
        }

        /// <summary>
        /// Removes an instance by uid and returns false for an unknown uid through the caught
        /// KeyNotFoundException. The wood chop effect plays first, at the BoxCollider centre when
        /// there is one, for everything except ColliderBarrier.
        /// </summary>
        public bool RemoveObject(string uid)
        {
            try
            {
                ConstructionInstance removeObject = _instances[uid];
                Construction construct = _constructions.Find(removeObject.Section.Element);
                Debug.Log("remove " + removeObject.Element);
                if (removeObject.Element != "ColliderBarrier")
                {
                    if (removeObject.GetComponent<BoxCollider>() != null)
                    {
                         _woodChop.Show(removeObject.transform.position + removeObject.GetComponent<BoxCollider>().center);
                    }
                    else
                    {
                        _woodChop.Show(removeObject.transform.position);
                    }
                }

                // The last ground section is never removed. For example, with one ground piece
                // left the method returns false and the instance stays, although the chop effect
                // has already played.
                if (construct.SectionType == SectionType.Ground && CountGround() <= 1)
                {
                    return false;
                }

                if (construct.Uid == "Boat" && _boatMarker != null)
                {
                    _unlistenMarker.Fire(_boatMarker);
                }

                // Every IDestroyable in the hierarchy is notified before the instance is
                // unregistered.
                var destroyables = removeObject.GetComponentsInChildren<IDestroyable>();
                foreach (var destroyable in destroyables)
                {
                    destroyable.OnDestroyed();
                }

                // The section leaves the grid and the map before RemoveChilds runs, so the support
                // checks see this cell as empty. Unsupported neighbours are then removed
                // recursively through TryRemoveChild and RemoveObject.
                _building.Remove(removeObject.Section);
                _instances.Remove(uid);

                removeObject.Destory();
                RemoveChilds(removeObject);
                return true; 
            }
            catch (KeyNotFoundException exp)
            {
                Debug.Log("KeyNotFoundException " + exp.Message);
                return false;
            }
        }

        /// <summary>
        /// Counts live instances whose construction has the Ground section type.
        /// </summary>
        private int CountGround()
        {
            int count = 0;
            foreach (var instance in _instances)
            {
                Construction construct = _constructions.Find(instance.Value.Section.Element);
                if (construct.SectionType == SectionType.Ground)
                {
                    count++;
                }
            }

            return count;
        }

        /// <summary>
        /// Returns the position of the first section on level place that has an empty child slot
        /// with orientation freePlace. The fallback (0, 50, 0) is returned when no slot is free,
        /// and also as soon as a section has no known construction.
        /// </summary>
        public Vector3 GetFreeSectionAir(Air place, Air freePlace)
        {
            Section[] sections = _building.GetSectionsByAir(place);
            foreach (Section section in sections)
            {
                Construction construction = _constructions.Find(section.Element);
                if (construction == null)
                {
                    return new Vector3(0f, 50, 0f);
                }

                SectionChild[] childs = GetChilds(section, construction.SectionType);
                foreach (SectionChild child in childs)
                {
                    if (child.Orientation == freePlace && _building.IsEmpty(child, out Section result))
                    {
                        return section.Position;
                    }
                }
            }

            return new Vector3(0f, 50f, 0f);
        }

        /// <summary>
        /// Finds the neighbour slots of a removed section by its construction type and offers each
        /// one to TryRemoveChild. Nothing happens when the construction is unknown or the type has
        /// no slot mapping.
        /// </summary>
        private void RemoveChilds(ConstructionInstance construction)
        {
            Construction constr = _constructions.Find(construction.Element);
            if(constr == null)
            {
                return;
            }

            SectionChild[] childs = GetChilds(construction.Section, constr.SectionType);

            if (childs != null)
            {
                foreach (SectionChild child in childs)
                {
                    TryRemoveChild(child);
                }
            }
        }

        /// <summary>
        /// Removes the section occupying the slot only when HasSupport reports that it no longer
        /// rests on anything.
        /// </summary>
        private void TryRemoveChild(SectionChild child)
        {
            if (!_building.IsEmpty(child, out Section result))
            {
                if (!HasSupport(result))
                {
                    RemoveObject(result.Uid);
                }
            }
        }

        /// <summary>
        /// Uses the element's own support type for the check.
        /// </summary>
        public bool HasSupport(Section section)
        {
            return HasSupport(section, GetElement(section.Element).SupprotType);
        }

        /// <summary>
        /// A section is supported when one of its support slots is occupied by a section whose
        /// child slots include this section. Those child slots are chosen by the occupant's support
        /// type. The link must hold from both sides. A support type with no slot mapping yields
        /// false.
        /// </summary>
        public bool HasSupport(Section section, SectionType supportType)
        {
            bool has = false;

            SectionChild[] childs = GetSupportChilds(section, supportType);
            if (childs != null)
            {
                foreach (SectionChild child in childs)
                {
                    if (!_building.IsEmpty(child, out Section result))
                    {
                        SectionChild[] resultChilds = GetChilds(result, GetElement(result.Element).SupprotType);

                        if (resultChilds != null)
                        {
                            foreach (SectionChild resultChild in resultChilds)
                            {
                                if (resultChild.CompareTo(section))
                                {
                                    has = true;
                                    break;
                                }
                            }
                        }

                        if (has)
                        {
                            break;
                        }
                    }
                }
            }
            return has;
        }
        
        /// <summary>
        /// Same check as the two-argument HasSupport, step for step.
        /// </summary>
        public bool HasSupportBoat(Section section, SectionType supportType)
        {
            bool has = false;

            SectionChild[] childs = GetSupportChilds(section, supportType);
            if (childs != null)
            {
                foreach (SectionChild child in childs)
                {
                    if (!_building.IsEmpty(child, out Section result))
                    {
                        SectionChild[] resultChilds = GetChilds(result, GetElement(result.Element).SupprotType);

                        if (resultChilds != null)
                        {
                            foreach (SectionChild resultChild in resultChilds)
                            {
                                if (resultChild.CompareTo(section))
                                {
                                    has = true;
                                    break;
                                }
                            }
                        }

                        if (has)
                        {
                            break;
                        }
                    }
                }
            }
            return has;
        }

        /// <summary>
        /// Removes only the first ColliderBarrier found. The return right after is required because
        /// RemoveObject changes _instances, and continuing the enumeration would throw
        /// InvalidOperationException.
        /// </summary>
        private void RemoveColliderBarier()
        {
            foreach (KeyValuePair<string, ConstructionInstance> construct in _instances)
            {
                if (construct.Value.Element == "ColliderBarrier")
                {
                    RemoveObject(construct.Value.Uid);
                    return;
                }
            }
        }

        /// <summary>
        /// Largest distance of any instance from the world origin; 0 when there are no instances.
        /// </summary>
        private float MostDistantConstruction()
        {
            float maxDistance = 0;
            foreach (KeyValuePair<string, ConstructionInstance> construct in _instances)
            {
                Vector3 position = construct.Value.transform.position;
                if (position.magnitude > maxDistance)
                {
                    maxDistance = construct.Value.transform.position.magnitude;
                }
            }
            return maxDistance;
        }

        public float GetRecommenedDistance()
        {
            // Never below 6, including before anything has been spawned.
            return _recommendedRadiusForShark >= 6 ? _recommendedRadiusForShark : 6;
        }

        /// <summary>
        /// Maps a section type to its neighbour slots. Both water types use SupportGround, and any
        /// other type gives null, which callers check for.
        /// </summary>
        private SectionChild[] GetChilds(Section section, SectionType type)
        {
            switch (type)
            {
                case SectionType.Ground:
                    return section.Ground();

                case SectionType.Wall:
                    return section.Wall();

                case SectionType.Center:
                    return section.Center();

                case SectionType.InWater:
                    return section.SupportGround();

                case SectionType.InWaterConnected:
                    return section.SupportGround();

                default:
                    return null;
            }
        }

        /// <summary>
        /// Maps a support type to the slots a section rests on. Center uses SupportBarrle and
        /// AirGround uses SupportAir; unmapped types give null.
        /// </summary>
        private SectionChild[] GetSupportChilds(Section section, SectionType supportType)
        {
            switch (supportType)
            {
                case SectionType.Ground:
                    return section.SupportGround();

                case SectionType.Wall:
                    return section.SupportWall();

                case SectionType.Center:
                    return section.SupportBarrle();

                case SectionType.InWater:
                    return section.SupportGround();

                case SectionType.InWaterConnected:
                    return section.SupportGround();

                case SectionType.AirGround:
                    return section.SupportAir();

                default:
                    return null;
            }
        }

        private Construction GetElement(string uid)
        {
            return _constructions.Find(uid);
        }

        /// <summary>
        /// Throws KeyNotFoundException for an unknown uid, unlike IsBuilt.
        /// </summary>
        public ConstructionInstance Find(string uid)
        {
            return _instances[uid];
        }
    }
}

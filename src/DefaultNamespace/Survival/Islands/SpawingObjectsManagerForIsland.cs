/*
 * Places the saved contents of the current island into the scene and keeps the save in step with
 * play. Initialize loads the island record named by the current-island key from the shared islands
 * collection. It spawns the record's drop containers, then its enemies, at place transforms of the
 * scene's EnvironmentModel. It then subscribes to the pickup and enemy-destroy signals and finally
 * calls the save manager's Loading. Each pickup or kill removes the matching entry from the record
 * and rewrites the whole collection, so collected containers and killed enemies stay gone.
 */
using System.Collections.Generic;
using System.Linq;
using Acme.Analytics;
using Acme.Cloud.DataService.Interfaces;
using DefaultNamespace.Survival.Ai.Enemy;
using DefaultNamespace.Survival.Islands;
using Installers;
using ModestTree;
using Statistics.Signals;
using Survival.Ai;
using Survival.Components;
using Survival.Controllers;
using Survival.Signals;
using UnityEngine;
using Zenject;
using Random = UnityEngine.Random;


namespace DefaultNamespace.Survival.Islands
{
	public partial class SpawingObjectsManagerForIsland : IInitializable
	{
		private readonly IDataService _dataService;
		private readonly MarkerInstaller _markerInstaller;
		private readonly EnemySpawingManagerForIsland _enemySpawing;
		private readonly DropContainerManager _dropContainerManager;
		private readonly EnemyDestroy _enemyDestroy;
		private readonly AnalyticsManager _analytics;
		private readonly PlayerManager _player;
		private readonly SaveGameManager _saveGameManager;
		private readonly TutorialQuestStart _tutorialQuestStart;
		private readonly StatisticsInc _statisticsInc;
		private readonly OnPickupDropContainer _onPickupDropContainer;
		private EnvironmentModel _places;
		private List<DropContainerComponent> _objects;

		private IslandsGenerator.IslandModels _models;
		private IslandModel _model;

		/// <summary>
		/// Place indices already handed out by GetRandomPlace in the current spawn pass; cleared
		/// before the container pass and again before the enemy pass, since the two draw from
		/// separate place pools.
		/// </summary>
		private readonly List<int> _usedPlaces = new List<int>();

		public SpawingObjectsManagerForIsland(
			IDataService dataService, 
			MarkerInstaller markerInstaller, 
			EnemySpawingManagerForIsland enemySpawing, 
			DropContainerManager dropContainerManager, 
			OnPickupDropContainer onPickupDropContainer, 
			EnemyDestroy enemyDestroy,
			AnalyticsManager analytics,
			PlayerManager player,
			SaveGameManager saveGameManager,
			TutorialQuestStart tutorialQuestStart,
			StatisticsInc statisticsInc)
		{
			_dataService = dataService;
			_markerInstaller = markerInstaller;
			_enemySpawing = enemySpawing;
			_dropContainerManager = dropContainerManager;
			_onPickupDropContainer = onPickupDropContainer;
			_enemyDestroy = enemyDestroy;
			_analytics = analytics;
			_player = player;
			_saveGameManager = saveGameManager;
			_tutorialQuestStart = tutorialQuestStart;
			_statisticsInc = statisticsInc;
		}
		
		
		public void Initialize()
		{
			_model = Load();

			if (_model != null)
			{
				_places = Object.FindObjectOfType<EnvironmentModel>();

				if (_places == null)
				{
					Debug.LogError("Нету мест для создания объектов!");
					return;
				}
			
				CreateDropContainers();
				CreateEnemies();
				
				// Subscriptions start only after spawning, so by the time a handler runs, spawned
				// enemies carry their UniqueUid and container markers exist.
				_onPickupDropContainer.Listen(OnRemoveContainer);
				_enemyDestroy.Listen(OnEnemyDestroy);
				
				_saveGameManager.Loading();
			}
			else
			{
				Debug.LogError("Что-то пошло не так при создании объектов на острове!");
			}
		}

		private void CreateEnemies()
		{

			foreach (var enemy in _model.Enemies)
			{
				Debug.Log("enemy="+enemy.Uid);
			}
			
			_usedPlaces.Clear();

			// After the tutorial every enemy gets its own random enemy place; during the tutorial
			// only the first enemy is spawned, always at place 0, and the others are not created.
			if (TutorDone())
			{
				foreach (Enemy model in _model.Enemies)
				{
					int place = GetRandomPlace(_places.GetMaxEnemyPlaces());
					Transform pl = _places.GetPlaceForEnemy(place);
					// The spawned zombie's id is stored on the record so OnEnemyDestroy can find
					// and remove this entry when it dies.
					model.UniqueUid = _enemySpawing.CreateZombieForIsland(model.Uid, model.Type, pl.position, pl.eulerAngles).GetUid;	
				}
			}
			else
			{
				if (_model.Enemies.Count == 0)
				{
					return;
				}
				
				Transform pl = _places.GetPlaceForEnemy(0);
				_model.Enemies[0].UniqueUid = _enemySpawing.CreateZombieForIsland(_model.Enemies[0].Uid, _model.Enemies[0].Type, pl.position, pl.eulerAngles).GetUid;
			}
		}

		private bool TutorDone()
		{
			// Missing player data counts as the tutorial not being done.
			return _player.GetPlayerJson() != null && _player.GetPlayerJson().IsDoneTutorial;
		}
	
		/// <summary>
		/// Picks an unused index in [0, max) and records it. Up to 100 random draws come first,
		/// then a scan from 0 upward; if every index is taken it logs an error and returns 0, which
		/// is then already in use. Example: max 3 with 0 and 2 used gives 1, either from a lucky
		/// draw or from the scan.
		/// </summary>
		private int GetRandomPlace(int max)
		{
			for (int i = 0; i < 100; i++)
			{
				var rand = Random.Range(0, max);
	
				if (!_usedPlaces.Contains(rand))
				{
					_usedPlaces.Add(rand);
					return rand;
				}
			}
	
			for (var i = 0; i < max; i++)
			{
				if (!_usedPlaces.Contains(i))
				{
					_usedPlaces.Add(i);
					return i;
				}
			}
	
			Debug.LogError("Не найдено свободное место!");
			return 0;
		}

		private void CreateDropContainers()
		{
			LogsLoad();
			
			_usedPlaces.Clear();
			_objects = new List<DropContainerComponent>();

			// With no record or no container list the islands save is deleted and nothing spawns.
			if (_model == null || _model.Containers == null)
			{
				_dataService.Delete(IslandsGenerator.ISLANDS_SAVE_KEY);
				return;
			}
			
			foreach (DropContainersForIsland model in _model.Containers)
			{
				// A null container ends the whole pass: later entries, the tutorial statistics,
				// the markers and the save are all skipped.
				if (model.Container == null)
				{
					return;
				}
				
				try
				{
					if (model.Container != null)
					{
						var container = Object.Instantiate(model.Container, _places.transform, false);
						int place;
	
						// -1 marks a container with no place yet; the random place is written back
						// to the record and persisted by the Save below, so the container appears
						// at the same spot on the next load.
						if (model.Place == -1)
						{
							place = GetRandomPlace(_places.GetMaxDropPlaces());
							model.Place = place;
						}
						else
						{
							place = model.Place;
						}
						
						Transform pl = _places.GetPlaceForDropContainer(place);
						container.transform.position = pl.position;
						container.transform.eulerAngles = pl.eulerAngles;
	
						_dropContainerManager.CreateContainer(container);
						_objects.Add(container);
					}
				}
				catch (System.InvalidCastException e)
				{
					Debug.LogError("Ошибка при создании контейнеров! " + e.Message);
					_dataService.Delete(IslandsGenerator.ISLANDS_SAVE_KEY);
					return;
				}
			}

			Debug.Log("Init "+TutorDone());

			if (TutorDone() == false)
			{
				Debug.Log("Containers="+_model.Containers.Count);
				
				// During the tutorial the pickup statistic fires once for each container missing
				// from three; e.g. 1 remaining fires it twice, while 3 or more fire nothing.
				for (int i = 0; i < 3 - _model.Containers.Count; i++)
				{
					_statisticsInc.Fire("dropcontainers.get");
				}
			}
			
			// Markers are built and the save is written only when at least one container was
			// spawned.
			if (!_objects.IsEmpty())
			{
				_markerInstaller.CreateMarkers(_objects, false);
				Save();
			}
			Debug.Log("drops objects = "+_objects.Count);
		}

		/// <summary>
		/// When the quest with this name starts, markers are rebuilt with the true flag and the
		/// handler unsubscribes itself, so it acts at most once.
		/// </summary>
		private void OnQuestStart(string quest)
		{
			if (quest == "Tutorial37_FindBoxes")
			{
				_markerInstaller.CreateMarkers(_objects, true);
				_tutorialQuestStart.Unlisten(OnQuestStart);
			}
		}

		private void OnRemoveContainer(DropContainerComponent drop)
		{
			// The marker index is used directly as an index into _model.Containers, so markers
			// must stay in the same order as the container records.
			int index = _markerInstaller.GetMarkerIndex(drop);

			// An index outside the container list, including a negative one, is ignored.
			if (index < 0 || index >= _model.Containers.Count)
			{
				return;
			}

			Debug.Log("Remove object! "+index);
			Debug.Log("Collect="+_model.Containers[index].Container.Uid);
			
			_analytics.Event("travel.collect", new Dictionary<string, object>()
			{
				{"location", _model.SceneForStart},
				{"item", _model.Containers[index].Container.Uid }
			});

			// Removing the record before saving keeps the collected container from spawning on the
			// next load.
			_model.Containers.RemoveAt(index);
			
			_statisticsInc.Fire("dropcontainers.get");

			Save();
			
			LogsLoad();
		}
		
		private void OnEnemyDestroy(BaseEnemyManager enemyManager)
		{
			if (_model.Enemies == null || _model.Enemies.IsEmpty())
			{
				return;
			}

			// Matches on the UniqueUid set in CreateEnemies; an enemy that was not spawned from
			// this record gives -1 and is ignored.
			int index = _model.Enemies.FindIndex(x => x.UniqueUid == enemyManager.GetUid);

			if (index == -1)
			{
				return;
			}
			
			_model.Enemies.RemoveAt(index);
			Save();
		}

		private void Save()
		{
			D.Plain("Save").Red.Bold.Log();
			// _model is one element of _models, so every change made to it is written out as part
			// of the whole collection.
			_dataService.SetObject(IslandsGenerator.ISLANDS_SAVE_KEY, _models);
			_dataService.Save();
		}

		private IslandModel Load()
		{
			Debug.Log("id="+_dataService.GetString(IslandManager.CURRENT_SAVE_KEY));

			// Both the current-island id and the islands collection must exist; otherwise null is
			// returned and Initialize logs an error.
			if (!_dataService.Has(IslandManager.CURRENT_SAVE_KEY) || !_dataService.Has(IslandsGenerator.ISLANDS_SAVE_KEY))
			{
				return null;
			}

			_models = _dataService.GetObject<IslandsGenerator.IslandModels>(IslandsGenerator.ISLANDS_SAVE_KEY);
			string id = _dataService.GetString(IslandManager.CURRENT_SAVE_KEY);

			// SingleOrDefault gives null when no island has this id and throws if several share
			// it.
			return _models.Models.SingleOrDefault(x => x.id == id);
		}

		private void LogsLoad()
		{
		}
	}
}

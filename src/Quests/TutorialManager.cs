/*
 * Runs the tutorial as a fixed ordered list of quest ids, with a position held in _currentQuest.
 * Public Start or Load picks the first index, from the saved player flag, the quests already
 * started or the persisted "Tutorial.Await.Index". Private Start saves that index and wakes the
 * quest after a 4 second tween. Quest-done and step-done signals then move the position forward or
 * replay it. The pending tween is shared state: each new start kills the previous one, and the
 * level-unload signal kills it too.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using System.Linq;
using Acme.AbTest;
using Acme.Cloud.DataService.Interfaces;
using Installers;
using LoadLevelManager.Signals;
using ModestTree;
using Quests.Signals;
using Statistics;
using Survival.Controllers;
using Survival.Signals;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;
using Debug = UnityEngine.Debug;
using Tween = DG.Tweening.Tween;

namespace Quests
{
	public class TutorialManager
	{
		private readonly QuestManager        _questManager;
		private readonly QuestSignals                _questSignals;
		private readonly StatisticsManager       _statisticsManager;
		private readonly IDataService _service;
		private readonly TutorialStepDone _stepDone;
		private readonly UnloadLevel _unLoadLevel;
		private readonly PlayerManager _playerManager;
		private readonly AbTestManager _abTestManager;
		private readonly TutorialDone _tutorialDone;
		private readonly TutorialQuestStart _tutorialQuestStart;

		/// <summary>
		/// Holds the pending delayed quest start, or null once it has fired, so that at most one
		/// quest wake-up is waiting at a time.
		/// </summary>
		private Tween _delayCall;

		public event Action OnDoneTutorial = delegate { };
		
		public TutorialManager(QuestManager questManager, 
		QuestSignals questSignals, 
		StatisticsManager statisticsManager,
		IDataService service,
		TutorialStepDone stepDone,
		UnloadLevel unLoadLevel,
		PlayerManager playerManager,
		AbTestManager abTestManager,
		TutorialDone tutorialDone,
		TutorialQuestStart tutorialQuestStart)
		{
			_questManager = questManager;
			_questSignals = questSignals;
			_statisticsManager = statisticsManager;
			_service = service;
			_stepDone = stepDone;
			_unLoadLevel = unLoadLevel;
			_playerManager = playerManager;
			_abTestManager = abTestManager;
			_tutorialDone = tutorialDone;
			_tutorialQuestStart = tutorialQuestStart;

			_questSignals.Done.Listen(OnDone);
			_stepDone.Listen(OnStepDone);
			_unLoadLevel.Listen(Dispose);
			
			// Only _tutorialQuests1 is chosen here, so every index used below refers to that
			// 30-entry list.
			_tutorialQuests = _tutorialQuests1;
		}

		private void OnStepDone(string step)
		{
			// A "Look" step replays the current quest without moving the position.
			if (step == "Look")
			{
				Debug.Log("Start quest from OnStepDone " + _currentQuest);
				Start(_currentQuest);
			}
		}

		private readonly List<string> _tutorialQuests1 = new List<string>
		{
			"Tutorial01",
			"Tutorial02",
			"Tutorial03",
			"Tutorial04",
			"Tutorial05",
			"Tutorial06",
			"Tutorial07",
			"Tutorial08",
			"Tutorial33",
			"Tutorial11",
			"Tutorial12",
			"Tutorial13",
			"Tutorial14",
			"Tutorial15",
			"Tutorial16",
			"Tutorial17",
			"Tutorial18",
			"Tutorial19",
			"Tutorial20",
			"Tutorial21",
			"Tutorial22",
			"Tutorial23",
			"Tutorial24",
			"Tutorial25",
			"Tutorial27",
			"Tutorial28",
			"Tutorial29",
			"Tutorial30",
			"Tutorial34",
			"Tutorial32"
		};

		private readonly List<string> _tutorialQuests2 = new List<string>
		{
			"Tutorial01",
			"Tutorial02",
			"Tutorial03",
			"Tutorial04",
			"Tutorial05",
			"Tutorial06",
			"Tutorial07",
			"Tutorial08",
			"Tutorial09",
			"Tutorial31",
			"Tutorial10",
			"Tutorial11",
			"Tutorial12",
			"Tutorial13",
			"Tutorial14",
			"Tutorial15",
			"Tutorial16",
			"Tutorial17",
			"Tutorial18",
			"Tutorial19",
			"Tutorial20",
			"Tutorial21",
			"Tutorial22",
			"Tutorial23",
			"Tutorial24",
			"Tutorial25",
			"Tutorial27",
			"Tutorial28",
			"Tutorial29",
			"Tutorial30",
		};

		private List<string> _tutorialQuests;
		private int _currentQuest;

		public void Start()
		{
			if (SceneManager.GetActiveScene().name != "Game") return;
			
			// A player who has finished the tutorial starts at index 8, which in _tutorialQuests1
			// is "Tutorial33", the entry right after "Tutorial08" at index 7.
			_currentQuest = _playerManager.GetPlayerJson().IsDoneTutorial ? 8 : 0;
			Debug.Log("Start quest from Start " + _currentQuest);
			Start(_currentQuest);
		}
		
		public class TutorialList
		{
			public List<string> List;
			
			public TutorialList(List<string> list)
			{
				List = list;
			}
		}

		private void Start(int index)
		{
			// Negative indices start nothing. Load reaches this case when the saved await index is
			// -1, the value written once a quest has woken.
			if (index < 0)
			{
				return;
			}

			// For this quest in the Game scene, only the index is saved and nothing is scheduled.
			if (_tutorialQuests[index] == "Tutorial36_IslandZombie")
			{
				if (SceneManager.GetActiveScene().name == "Game")
				{		
					_service.SetInt("Tutorial.Await.Index", index);
					return;
				}
			}
			
			Debug.LogError("*** [TutorialManager] Start, index - " + index + " ***");
			
			var index8 = _tutorialQuests.FindIndex(t => t == "Tutorial08");
			// This compares _currentQuest, not index. With _tutorialQuests1, index8 is 7, so any
			// position of 8 or more fires TutorialDone and sets the saved flag.
			if (_currentQuest > index8)
			{
				_tutorialDone.Fire();
				_playerManager.GetPlayerJson().IsDoneTutorial = true;
			}
			
			// The index is saved before the delay, so a reload within those 4 seconds resumes the
			// same quest through Load.
			_service.SetInt("Tutorial.Await.Index", index);
			
			// Killing the previous tween stops two quests from waking when starts come in quick
			// succession.
			_delayCall?.Kill();
			_delayCall = DOVirtual.DelayedCall(4f, () =>
			{
				Debug.Log("Start quest!");
				_questSignals.Awake.Fire(_tutorialQuests[index]);
				_service.SetInt("Tutorial.Await.Index", -1);
				_delayCall = null;
				_tutorialQuestStart.Fire(_tutorialQuests[index]);
			});
		}

		private void OnDone(string quest)
		{
			Debug.LogError("*** [TutorialManager] OnDone, quest - " + quest + " ***");
			
			// Quests that are not in the list are ignored. After the last entry, the position
			// becomes Count and no further start happens.
			if (_tutorialQuests.Contains(quest))
			{
				_currentQuest++;

				if (_currentQuest < _tutorialQuests.Count)
				{
					Start(_currentQuest);
				}
			}
		}

		public void Load()
		{
			var started = _questManager.Started;

			// With no started quests and no saved index, the tutorial begins at 0 only if a game
			// launch has been recorded, locally or globally. Otherwise nothing starts.
			if (started.Count == 0 && !_service.Has("Tutorial.Await.Index"))
			{
				if (_statisticsManager.Get("player.gameLaunch") > 0 
				    || _statisticsManager.GetGlobalEntry("player.gameLaunch") != null)
				{
					_currentQuest = 0;
					Start(0);
				}
				return;
			}

			// Only the first started quest is looked at, because each branch ends in a return.
			foreach (var entry in started)
			{
				var index = _tutorialQuests.FindIndex(f => f == entry.Uid);
				
				if (index != -1)
				{
					_currentQuest = index;
					Start(index);
				}
				else
				{
					// A started quest that is not part of the tutorial is force-completed. The
					// tutorial then restarts at 0 or 8, according to the saved flag.
					_questManager.ForceDone(entry.Uid);
					
					if (!_playerManager.GetPlayerJson().IsDoneTutorial)
					{
						_currentQuest = 0;
						Start(0);
						return;
					}
					_currentQuest = 8;
					Start(8);
				}

				return;
			}

			if (_service.Has("Tutorial.Await.Index"))
			{
				Debug.Log("**");
				var index = _service.GetInt("Tutorial.Await.Index");
				_currentQuest = index;
				Start(index);
			}
		}

		public int CurrentTutorial()
		{
			if (_currentQuest < 0)
			{
				// A negative position reports as Count + 1, which is 31 for the 30-entry list.
				return _tutorialQuests.Count + 1;
			}

			return _currentQuest;
		}

		public string CurrentTutorialName()
		{
			// The result is clamped into the list: a negative position gives the first name and a
			// position past the end gives the last.
			if (_tutorialQuests == null || _tutorialQuests.IsEmpty())
			{
				return string.Empty;
			}
			
			if (_currentQuest < 0)
			{
				return _tutorialQuests[0];
			}

			if (_currentQuest >= _tutorialQuests.Count)
			{
				return _tutorialQuests[_tutorialQuests.Count - 1];
			}

			return _tutorialQuests[_currentQuest];
		}

		private void Dispose()
		{
			_delayCall?.Kill();
			_unLoadLevel.Unlisten(Dispose);
		}
	}
}

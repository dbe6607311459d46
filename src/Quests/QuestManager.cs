/*
 * Tracks started quests and moves each one through Awake, Start, Finish and Done in response to
 * QuestSignals. On Awake it records, for each statistic condition, the statistic's current value
 * as a baseline. Progress is then the current value minus that baseline, or the inventory count
 * for inventory conditions. Every statistic event or stack container change re-checks all quests
 * and finishes the complete ones. Progress is persisted as one QuestsJson under a single key, and
 * Load restores it against the current definitions. Awake and Done also send tutorial analytics
 * events.
 */
using System.Collections.Generic;
using System.Linq;
using Acme.Analytics;
using Acme.AbTest;
using Acme.Cloud.DataService.Interfaces;
using Acme.Localization.Controllers;
using Acme.Localization.Signals;
using Assets.Scripts.Quests;
using Containers.Controllers;
using InteractableInterface;
using InteractableTutorial.Signals;
using JetBrains.Annotations;
using LoadLevelManager.Signals;
using Observer;
using Observer.Models;
using Quests.Enums;
using Quests.Signals;
using Statistics;
using Statistics.Models;
using Statistics.Signals;
using Survival.Signals;
using Survival.Views.PrimitiveView.Models;
using Things.Models;
using UnityEngine;
using Zenject;
using Item = Things.Models.Item;

namespace Quests
{
    public partial class QuestManager
    {
        /// <summary>
        /// Storage key for saved progress; Save writes or deletes it and Clear deletes it.
        /// </summary>
        private const string QuestProgressEntry = "Quests.Progress";

        /// <summary>
        /// Localized title for the quest-done splash, refreshed whenever the language changes.
        /// </summary>
        private string _questDoneTxt;
        private readonly QuestsDatabase _db;
        private readonly Items _itemsDb;
        private readonly StackContainer _stackContainer;
        private readonly StatisticsManager _statistic;
        private readonly StatisticEvent _onProgress;
        private readonly QuestSignals _signals;
        private readonly AddItem _addItem;
        private readonly IDataService _service;
        private readonly AnalyticsManager _analitics;
        private readonly AddExpirience _addExpirience;
        private readonly ScreenMessage _screenMessage;
        private readonly LocalizationManager _localization;
        private readonly LocalizationSignal.OnLanguageChanged _onLanguageChanged;
        private readonly ObserverManager _observerManager;
        private readonly RegisterTutorialStep _registerTutorialStep;
        private readonly UnregisterTutorialStep _unregisterTutorialStep;
        private readonly UnloadLevel _unLoadLevel;
        private readonly AbTestManager _abTest;
        /// <summary>
        /// Started quests in start order. Done and ForceDone remove entries. Has stops Awake from
        /// adding a uid twice, but Load appends without that check.
        /// </summary>
        private readonly List<QuestEntry> _quests = new List<QuestEntry>();
        /// <summary>
        /// Holds the uid of the most recently awakened quest and is registered with the
        /// ObserverManager in the constructor.
        /// </summary>
        private Observable<string> _observableQuestStartUid = new Observable<string>("QuestStartUid", true);

        private string _questStartUid
        {
            get => _observableQuestStartUid.Value;
            set => _observableQuestStartUid.SetValue(value);
        }

        public List<QuestEntry> Started => _quests;

        /// <summary>
        /// Wires every listener: container changes trigger Refresh, statistic events trigger
        /// OnProgress, the four quest signals drive the lifecycle, and level unload triggers
        /// Dispose. SetQuestTxt runs once at the end so the done text exists before any quest
        /// finishes.
        /// </summary>
        public QuestManager(QuestsDatabase db, StatisticsManager statistic, StatisticEvent onProgress,
            QuestSignals signals, AddItem addItem, IDataService service, AnalyticsManager analitics,
            AddExpirience addExpirience, ScreenMessage screenMessage, LocalizationManager localization,
            LocalizationSignal.OnLanguageChanged onLanguageChanged, ObserverManager observerManager, 
            RegisterTutorialStep registerTutorialStep, UnregisterTutorialStep unregisterTutorialStep,
            Items itemsDB, StackContainer stackContainer, UnloadLevel unLoadLevel, AbTestManager abTest)
        {
            _db = db;
            _onProgress = onProgress;
            _signals = signals;
            _addItem = addItem;
            _service = service;
            _analitics = analitics;
            _addExpirience = addExpirience;
            _screenMessage = screenMessage;
            _localization = localization;
            _onLanguageChanged = onLanguageChanged;
            _observerManager = observerManager;
            _registerTutorialStep = registerTutorialStep;
            _unregisterTutorialStep = unregisterTutorialStep;
            _itemsDb = itemsDB;
            _stackContainer = stackContainer;
            _unLoadLevel = unLoadLevel;
            _abTest = abTest;
            _statistic = statistic;
            _stackContainer.Listen(Refresh);
            _onProgress.Listen(OnProgress);
            _signals.Awake.Listen(Awake);
            _signals.Start.Listen(Start);
            _signals.Finish.Listen(Finish);
            _signals.Done.Listen(Done);
            _observerManager.RegisterObservable(ref _observableQuestStartUid);
            _onLanguageChanged.Listen(SetQuestTxt);
            _unLoadLevel.Listen(Dispose);
            SetQuestTxt();
        }

        /// <summary>
        /// Container changes carry no statistic, so this reuses OnProgress with an empty key and
        /// null entry; OnProgress ignores both arguments.
        /// </summary>
        private void Refresh()
        {
            OnProgress(string.Empty, null);
        }

        private void SetQuestTxt()
        {
            _questDoneTxt = _localization.Get("QuestDone", "Name");
        }

        /// <summary>
        /// Re-evaluates every tracked quest. Each complete quest stops listening to its condition
        /// statistics and has its uid collected. The collected quests are finished only after the
        /// scan, so Finish never runs while _quests is being enumerated.
        /// </summary>
        private void OnProgress(string key, StatisticEntry entry)
        {
            var list = new List<string>();
            foreach (var quest in _quests)
            {
                if (!IsComplete(quest))
                {
                    continue;
                }

                foreach (var condition in quest.Conditions)
                {
                    _statistic.Unlisten(condition.Key);
                }

                list.Add(quest.Uid);
            }

            foreach (var quest in list)
            {
                Finish(quest);
            }
        }

        /// <summary>
        /// A quest whose definition is missing counts as complete. Definition conditions with no
        /// matching entry are skipped. A statistic condition is met when current minus baseline
        /// reaches Value: current 12, baseline 5 and Value 5 gives 7, so it is met. An inventory
        /// condition is met when the stack count is at least Value. SingleOrDefault throws if the
        /// entry holds the same key twice.
        /// </summary>
        private bool IsComplete([NotNull] QuestEntry instance)
        {
            var quest = _db.Get(instance.Uid);
            if (quest == null)
            {
                return true;
            }

            bool isComplete = true;
            bool isBase = false;
            foreach (var condition in quest.Conditions)
            {
                var play = instance.Conditions.SingleOrDefault(f => f.Key == condition.Key);
                if (play == null)
                {
                    continue;
                }

                if (!condition.InInventory)
                {
                    var entry = _statistic.GetLocalEntry(condition.Key);
                    double total = entry[condition.ValueKey] - play.Value;
                    if (total < condition.Value)
                    {
                        isComplete = false;
                    }
                    else
                    {
                        if (condition.IsBaseStep)
                        {
                            isBase = true;
                        }
                    }
                }
                else
                {
                    int count = _stackContainer.Count(new ThingType(condition.Key));
                    if (condition.Value > count)
                    {
                        isComplete = false;
                    }
                    else
                    {
                        if (condition.IsBaseStep)
                        {
                            isBase = true;
                        }
                    }
                }
            }
            // If any condition is unmet, the quest still completes when at least one met condition
            // is a base step.
            return isComplete ? true : isBase;
        }

        /// <summary>
        /// Starts tracking a quest unless its uid is already tracked. Inventory conditions get no
        /// baseline and no statistic listener because they read the stack count directly. For the
        /// Last value key the baseline stays 0, so the raw statistic value is compared against the
        /// target.
        /// </summary>
        private void Awake(string uid)
        {
            if (Has(uid))
            {
                return;
            }

            var quest = _db.Get(uid);
            var entry = new QuestEntry(quest);
            for (int i = 0; i < quest.Conditions.Count; i++)
            {
                var condition = quest.Conditions[i];

                if (condition.InInventory)
                {
                    continue;
                }

                var data = _statistic.GetLocalEntry(condition.Key);
                if (condition.ValueKey != ValueKeyEnum.Last)
                {
                    // A missing statistic entry gives a baseline of 0.
                    entry.Conditions[i].Value = data == null ? 0 : data[condition.ValueKey];
                }

                _statistic.Listen(condition.Key);
            }

            _registerTutorialStep.Fire(quest.Uid, quest.InteractableSelect);
            
            // The entry is added only after the tutorial steps are registered and before any
            // signals fire, so listeners of Change and Finish can already find it with Get.
            _quests.Add(entry);

            _questStartUid = uid;

            _signals.Change.Fire(uid);

            // A quest without conditions is finished at once, through the signal and therefore
            // through Finish.
            if (quest.Conditions.Count == 0)
            {
                _signals.Finish.Fire(uid);
            }
            Save();

            // The analytics id is the uid with "Tutorial" removed. For example, "TutorialFishing"
            // with step "01" reports tutorial "Fishing" and tutorial.step "Fishing.01".
            var quest_prefix = uid.Replace("Tutorial", string.Empty);
            const string step = "01";
            var metadata = new Dictionary<string, object>
            {
                {"tutorial", quest_prefix},
                {"step", step},
                {"tutorial.step", $"{quest_prefix}.{step}"}
            };
            _analitics.Event("quest.tutorial.step", metadata);
            
            // When an InputEvent A/B test is active, the same step is also reported nested under
            // the test name and the player's group name.
            if (_abTest.IsActive && _abTest.TestType == TestType.InputEvent)
            {
                var abTestMetadata = new Dictionary<string, object>
                {
                    {_abTest.TestName, new Dictionary<string, object>
                    {
                        { _abTest.GetGroupName(), $"{quest_prefix}.{step}"}
                    }}
                };
                _analitics.Event("ie.quest.tutorial.step", abTestMetadata);    
            }
        }

        /// <summary>
        /// Only marks the entry as started and notifies listeners; an unknown uid is ignored.
        /// </summary>
        private void Start(string quest)
        {
            Debug.LogError($"*** [QuestManager] Start, quest - {quest} ***");
            var entry = Get(quest);
            if (entry == null)
            {
                return;
            }

            entry.State = QuestState.Start;
            
            _signals.Change.Fire(quest);
        }

        /// <summary>
        /// Marks the quest finished and unregisters its tutorial steps. The entry stays tracked,
        /// and rewards wait for Done.
        /// </summary>
        private void Finish(string quest)
        {
            var entry = Get(quest);
            if (entry == null)
            {
                return;
            }

            entry.State = QuestState.Finished;

            Debug.Log("[QuestManager] Finish");
            _unregisterTutorialStep.Fire();
            _signals.Change.Fire(quest);
        }
        
        /// <summary>
        /// Completes a quest. It removes the entry, grants each reward item and the experience, and
        /// shows a splash with one line per reward, such as "+3" followed by the localized item
        /// name. If the definition no longer exists, it only notifies and saves. The entry is
        /// removed before Save, so it is no longer persisted.
        /// </summary>
        private void Done(string uid)
        {
            var entry = Get(uid);
            if (entry == null)
            {
                return;
            }

            entry.State = QuestState.Done;

            _quests.Remove(entry);

            var quest = _db.Get(uid);
            if (quest == null)
            {
                _signals.Change.Fire(uid);
                Save();
                return;
            }

            foreach (var r in quest.Rewards)
            {
                _addItem.Fire(r.Thing.Uid, r.Amount);
            }

            _signals.Change.Fire(uid);
            _addExpirience.Fire(quest.Exp);
            var entries = new List<SplashSub>();
            foreach (var r in quest.Rewards)
            {
                var item = _itemsDb.Get(r.Thing.Uid);
                entries.Add(new SplashSub(item.Icon, string.Format("+{0} {1}",r.Amount,_localization.Get(r.Thing.Uid,"Name"))));
            }

            _screenMessage.Fire(new ItemAdd(quest.Icon, _questDoneTxt, entries.ToArray()));
            
            Save();

            var quest_prefix = uid.Replace("Tutorial", string.Empty);
            var step = quest.LastStepNumber();
            // Pads to two digits to match the "01" sent on Awake: 7 becomes "07" and 12 stays
            // "12".
            string step_number = step >= 10 ? $"{step}" : $"0{step}";
            var metadata = new Dictionary<string, object>
            {
                    {"tutorial", quest_prefix},
                    {"step", step_number},
                    {"tutorial.step", $"{quest_prefix}.{step_number}"}
            };
            _analitics.Event("quest.tutorial.step", metadata);
            
            if (_abTest.IsActive && _abTest.TestType == TestType.InputEvent)
            {
                var abTestMetadata = new Dictionary<string, object>
                {
                    {_abTest.TestName, new Dictionary<string, object>
                    {
                        { _abTest.GetGroupName(), $"{quest_prefix}.{step_number}"}
                    }}
                };
                _analitics.Event("ie.quest.tutorial.step", abTestMetadata);    
            }
        }

        /// <summary>
        /// Removes a quest the same way Done does, but grants no rewards and shows no splash or
        /// analytics.
        /// </summary>
        public void ForceDone(string uid)
        {
            var entry = Get(uid);
            if (entry == null)
            {
                return;
            }

            entry.State = QuestState.Done;
            _quests.Remove(entry);

            _signals.Change.Fire(uid);

            Save();
        }

        private bool Has(string uid)
        {
            return _quests.Any(f => f.Uid == uid);
        }

        /// <summary>
        /// Restores saved quests. Known uids get their conditions rebuilt from the current
        /// definition. Unknown uids are kept with no conditions, so IsComplete treats them as
        /// complete and the next progress check finishes them. Each restored condition key is
        /// listened to again.
        /// </summary>
        public void Load()
        {
            if (_service.Has(QuestProgressEntry))
            {
                var json = _service.GetObject<QuestsJson>(QuestProgressEntry);
                foreach (var q in json.Quests)
                {
                    Quest quest = _db.Get(q.U);
                    if (quest != null)
                    {
                        var actualCondition = GetActualCondition(quest, q);

                        var entry = new QuestEntry(q.U, q.T, q.S, actualCondition) ;
                        _quests.Add(entry);

                        foreach (var condition in entry.Conditions)
                        {
                            _statistic.Listen(condition.Key);
                        }
                    }
                    else
                    {
                        var entry = new QuestEntry(q.U, q.T, q.S, new List<ConditionEntry>());
                        _quests.Add(entry);

                        foreach (var condition in entry.Conditions)
                        {
                            _statistic.Listen(condition.Key);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds one entry per current definition condition, in definition order, and matches
        /// saved values by key, not by position. Saved keys no longer in the definition are
        /// dropped. New conditions get a fresh baseline, just as Awake gives them. The counter i
        /// walks the definition conditions in step with entries.
        /// </summary>
        private List<ConditionEntry> GetActualCondition(Quest questDB, JsonQuestEntry questLoaded)
        {
            List<ConditionEntry> entries = new List<ConditionEntry>();
            foreach (var condition in questDB.Conditions)
            {
                entries.Add(new ConditionEntry(condition.Key));
            }

            var items = questLoaded.I.ToList();
            int i = 0;
            foreach (var conditionEntry in entries)
            {
                var condition = questDB.Conditions[i];
                var index = items.FindIndex(f => f.K == conditionEntry.Key);
                if (index != -1)
                {
                    conditionEntry.Value = items[index].V;
                    conditionEntry.IsAnalized = items[index].A;
                }
                else
                {
                    var entry = _statistic.GetLocalEntry(conditionEntry.Key);
                    if (condition.ValueKey != ValueKeyEnum.Last)
                    {
                        // For the Last value key the baseline stays 0, matching Awake.
                        conditionEntry.Value = entry == null ? 0  : entry[condition.ValueKey];
                    }
                }

                i++;
            }
            return entries;
        }

        /// <summary>
        /// SingleOrDefault throws when a uid is tracked twice. The catch then keeps the first
        /// match, removes every copy and re-adds that one at the end of the list, so the list holds
        /// one entry for the uid again.
        /// </summary>
        public QuestProgress GetQuestProgress(string uid)
        {
            QuestEntry entry = null;
            try
            {
                entry = _quests.SingleOrDefault(f => f.Uid == uid);
            }
            catch (System.InvalidOperationException) 
            {
                entry = _quests.Find(f => f.Uid == uid);
                _quests.RemoveAll(f => f.Uid == uid);
                _quests.Add(entry);
            }
            return entry == null ? default(QuestProgress) : GetProgress(entry);
        }

        /// <summary>
        /// Reports only Visible conditions. A condition without a saved entry shows 0 of its
        /// target. Progress and targets are truncated to int. Each step is judged on its own, so
        /// base steps do not mark other steps finished.
        /// </summary>
        private QuestProgress GetProgress(QuestEntry entry)
        {
            Quest quest = _db.Get(entry.Uid);
            if (quest == null)
            {
                return default(QuestProgress);
            }

            var conditions = quest.Conditions.Where(q => q.Visible);
            var steps = new StepProgress[conditions.Count()];
            var j = 0;
            foreach (var condition in conditions)
            {
                var play = entry.Conditions.SingleOrDefault(f => f.Key == condition.Key);

                if (play == null)
                {
                    steps[j] = new StepProgress(condition.Key, 0, (int) condition.Value, false);
                }
                else if (!condition.InInventory)
                {
                    var e = _statistic.GetLocalEntry(condition.Key);
                    double total = e[condition.ValueKey] - play.Value;
                    steps[j] = new StepProgress(condition.Key, (int) total, (int) condition.Value,
                        !(total < condition.Value));
                }
                else
                {
                    int count = _stackContainer.Count(new ThingType(condition.Key));
                    steps[j] = new StepProgress(condition.Key, count, (int) condition.Value,
                        !(count < condition.Value));
                }

                j++;
            }

            return new QuestProgress(entry.Uid, steps);
        }

        /// <summary>
        /// An empty list deletes the stored key instead of saving an empty array.
        /// </summary>
        public void Save()
        {
        Debug.Log($"Save quests");
            if (_quests.Count > 0)
            {
                _service.SetObject(QuestProgressEntry, new QuestsJson(_quests));
            }
            else
            {
                _service.Delete(QuestProgressEntry);
            }
        }

        /// <summary>
        /// Deletes only the stored data; tracked quests stay in memory, so a later Save writes them
        /// back.
        /// </summary>
        public void Clear()
        {
            _service.Delete(QuestProgressEntry);
        }

        public QuestEntry Get(string uid)
        {
            return _quests.Find(x => x.Uid == uid);
        }

        /// <summary>
        /// Saves on level unload and drops the language and unload listeners; the other listeners
        /// added in the constructor are not removed here.
        /// </summary>
        private void Dispose()
        {
            Save();
            _onLanguageChanged.Unlisten(SetQuestTxt);
            _unLoadLevel.Unlisten(Dispose);
        }
    }

    /// <summary>
    /// Snapshot of a quest's visible steps; a default value, with null Uid and Steps, means the
    /// quest is untracked or has no definition.
    /// </summary>
    public struct QuestProgress
    {
        public string Uid;
        public StepProgress[] Steps;

        public QuestProgress(string uid, StepProgress[] steps)
        {
            Uid = uid;
            Steps = steps;
        }
    }

    /// <summary>
    /// One step's progress. Now and Need are truncated to int, and IsFinish is true when progress
    /// reaches the target.
    /// </summary>
    public struct StepProgress
    {
        public string Key;
        public int Now;
        public int Need;
        public bool IsFinish;

        public StepProgress(string key, int now, int need, bool isFinish)
        {
            Key = key;
            Now = now;
            Need = need;
            IsFinish = isFinish;
        }
    }
}

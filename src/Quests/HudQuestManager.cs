/*
 * Keeps the quest panel in step with the quest manager's started quests. Quest-change signals
 * trigger Refresh, which adds icons for up to three started quests, highlights or shades them by
 * state, fires QuestDone for finished ones and drops done ones. Changes that arrive while the
 * panel is inactive are only flagged, and the view's activation callback replays them. The
 * unload-level signal calls Dispose, which removes both subscriptions made in the constructor.
 */
using System.Collections.Generic;
using Acme.Gui.Interfaces;
using Observer;
using Quests;
using Quests.Enums;
using Quests.Signals;
using LoadLevelManager.Signals;
using Survival;
using Survival.Views;
using UnityEngine;
using Zenject;

namespace Quests
{
    public partial class HudQuestManager : IHud, IInitializable, IPanel
    {
        private QuestManager     _questManager;
        private QuestsDatabase   _db;
        private UIHudQuestPanel  _view;
        private QuestChange      _onChange;
        /// <summary>
        /// Quests that currently have an icon in the view, keyed by uid.
        /// </summary>
        private Dictionary<string, QuestEntry> _quests = new Dictionary<string, QuestEntry>();
        private ObserverManager _observerManager;
        private QuestDone _questDone;
        private UnloadLevel _unLoadLevel;

        private Observer.Interfaces.IObserver<bool> _useActivity;
        private bool _hasChange;
        private bool _listen;

        public HudQuestManager(UIHudQuestPanel view,
                               QuestManager questManager, QuestsDatabase db,
                               QuestChange onChange, ObserverManager observerManager,
                               QuestDone questDone, UnloadLevel unLoadLevel)
        {
            _view = view;
            _questManager = questManager;
            _db = db;
            _onChange = onChange;
            _observerManager = observerManager;
            _questDone = questDone;
            _unLoadLevel = unLoadLevel;

            _unLoadLevel.Listen(Dispose);
            _onChange.Listen(OnChange);
            _useActivity = _observerManager.GetObserver<bool>("UseActivity");
        }

        public string Uid { get { return "HudQuestManager"; } }
        public void Attach(Transform parent) { _view.Attach(parent); }
        public void Detach() { _view.Detach(); }
        public void Listen() { _listen = true; _view.Listen(OnQuest, OnActive); }

        private void OnActive()
        {
            // Runs when the view reports it is active, and refreshes only if a change was flagged
            // while the panel was hidden.
            if (!_hasChange) { return; }
            Refresh();
            _hasChange = false;
        }

        public void Initialize() { Refresh(); }

        public void Dispose()
        {
            _onChange.Unlisten(OnChange);
            _unLoadLevel.Unlisten(Dispose);
        }

        public void Unlisten()
        {
            // Guards against unlistening the view twice, or before Listen has been called.
            if (_listen)
            {
                _view.Unlisten();
                _listen = false;
            }
        }

        private void Refresh()
        {
            var started = _questManager.Started;

            // Only the first three started quests are examined; with five started, the quests at
            // indices 3 and 4 get no icon in this pass.
            for (int i = 0, len = Mathf.Min(started.Count, 3); i < len; i++)
            {
                var entry = started[i];
                if (!_quests.ContainsKey(entry.Uid))
                {
                    var quest = _db.Get(entry.Uid);
                    // Quests missing from the database get no icon and are not tracked, so they
                    // are tried again on the next refresh.
                    if (quest == null) { continue; }

                    _view.Add(entry.Uid, quest.Icon);
                    _quests[entry.Uid] = entry;
                }
            }

            // Removals are collected and applied after the loop, because a dictionary cannot be
            // modified while it is being enumerated.
            var removeQuests = new List<string>();
            var finishQuests = new List<string>();
            foreach (var item in _quests)
            {
                var entry = item.Value;
                switch (entry.State)
                {
                    case QuestState.Awake:
                        _view.Highlight(entry.Uid);
                        break;
                    case QuestState.Start:
                        _view.Shade(entry.Uid);
                        break;
                    case QuestState.Finished:
                        _view.Highlight(entry.Uid);
                        // A finished quest stays tracked, so QuestDone fires again on every
                        // refresh until its state moves on.
                        finishQuests.Add(entry.Uid);
                        break;
                    case QuestState.Done:
                        _view.Remove(entry.Uid);
                        removeQuests.Add(entry.Uid);
                        break;
                }
            }

            foreach (var quest in finishQuests){ _questDone.Fire(quest); }
            foreach (var uid in removeQuests) { _quests.Remove(uid); }
        }

        private void OnChange(string quest)
        {
            if (!_view.gameObject.activeInHierarchy)
            {
                _hasChange = true;
            }
            else
            {
                Refresh();
            }
        }

        private void OnQuest(string uid)
        {
            // While the UseActivity observer is true, taps on quest icons are ignored.
            if (_useActivity.Value) { return; }
            _view.Shade(uid);
        }
    }
}

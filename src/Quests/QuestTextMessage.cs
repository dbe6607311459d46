/*
 * Shows a quest's description message when the quest awakens and hides the message when the quest
 * is done. This only happens for quests whose Message flag is set. Listeners are attached in
 * Initialize, not in the constructor, and all three are removed on level unload.
 */
using Acme.Localization.Controllers;
using Acme.Localization.Signals;
using LoadLevelManager.Signals;
using Quests.Signals;
using Survival.Signals;
using Zenject;

namespace Quests
{
    public partial class QuestTextMessage : IInitializable
    {
        private readonly LocalizationManager _localization;
        private readonly QuestSignals _questSignals;
        private readonly UnloadLevel _unloadLevel;
        private readonly TextMessageSignals _message;
        private readonly QuestsDatabase _db;

        public QuestTextMessage(LocalizationManager localization, QuestSignals questSignals, UnloadLevel unloadLevel,
            TextMessageSignals message, QuestsDatabase db)
        {
            _localization = localization;
            _questSignals = questSignals;
            _unloadLevel = unloadLevel;
            _message = message;
            _db = db;
        }

        /// <summary>
        /// Zenject calls this through IInitializable after construction.
        /// </summary>
        public void Initialize()
        {
            _unloadLevel.Listen(Dispose);
            _questSignals.Awake.Listen(OnQuestStart);
            _questSignals.Done.Listen(OnQuestDone);
        }

        /// <summary>
        /// Removes the unload listener as well, so a later unload does not call Dispose again.
        /// </summary>
        private void Dispose()
        {
            _questSignals.Awake.Unlisten(OnQuestStart);
            _questSignals.Done.Unlisten(OnQuestDone);
            _unloadLevel.Unlisten(Dispose);
        }

        private void OnQuestStart(string uid)
        {
            var quest = _db.Get(uid);
            if (quest == null)
            {
                return;
            }

            if (!quest.Message)
            {
                return;
            }

            // The localization key is a fixed prefix plus the uid, for example
            // "Quest.WindowInfo.Description.TutorialFishing", and the second argument is passed as
            // null.
            _message.Show.Fire("Quest.WindowInfo.Description." + uid, null);
        }

        private void OnQuestDone(string uid)
        {
            var quest = _db.Get(uid);

            if (!quest.Message)
            {
                return;
            }

            // Hides the current text message; no uid is passed.
            _message.Hide.Fire();
        }
    }
}

/*
 * Shows a quest's description: its localized title and text, plus one line per quest step. Each
 * line is built from the quest's current progress and the step descriptions in the database, and
 * unused step slots in the view are hidden.
 */
using Acme.Helpers;
using Acme.Localization.Controllers;
using InteractableDescription.Abstracts;
using InteractableDescription.Enums;
using InteractableDescription.Views;
using Quests;
using UnityEngine;

namespace InteractableDescription.Managers
{
    public partial class QuestDescriptionManager : BaseDescriptionManager
    {
        private readonly LocalizationManager _localization;
        private readonly QuestManager _questManager;
    
        public QuestDescriptionManager(DescriptionBase db, LocalizationManager localization, QuestManager questManager)
        {
            _db = db;
            _localization = localization;
            _questManager = questManager;
        }

        public override ObjectDescriptionType Type => ObjectDescriptionType.Quest;
        public override DescriptionType TypeDescription => DescriptionType.Quest;

        public override void Show(Test.BaseObjectDescription obj, BaseDescription description)
        {
            var descriptionQuest = (QuestDescription) description;

            // Here the fixed key comes first and the quest name second, the reverse of the food
            // manager's Get calls.
            var title = _localization.Get("Quest.Name", obj.Name);
            var desc = _localization.Get("Quest.Description", obj.Name);
            var progress = _questManager.GetQuestProgress(obj.Name);

            // Loops over the view's step slots, not the quest's steps. With 4 slots and 2 progress
            // steps, slots 3 and 4 are hidden, and any steps beyond the slot count are never
            // shown.
            for (var i = 0; i < descriptionQuest.Steps.Length; i++)
            {
                var step = descriptionQuest.Steps[i];
                if(i + 1 > progress.Steps.Length)
                {
                    step.Deactivate();
                    continue;
                }

                var stepProgress = progress.Steps[i];
                step.Activate();
                
                // Step descriptions use 1-based keys; for example, the first step of quest Q reads
                // "Q.Step1".
                var descriptionStep =_db.GetDescription($"{obj.Name}.Step{i + 1}");
                var stepProgressDesc = _localization.Get(descriptionStep.TitleKey);

                // A trailing # marks text shown without a counter, and every trailing # is
                // trimmed. Otherwise Now/Need is appended, so "Collect wood" with 3 of 5 becomes
                // "Collect wood 3/5".
                if (stepProgressDesc.EndsWith("#"))
                {
                    stepProgressDesc = stepProgressDesc.TrimEnd('#');
                    step.Set(stepProgressDesc, stepProgress.IsFinish);
                }
                else
                    step.Set($"{stepProgressDesc} {stepProgress.Now}/{stepProgress.Need}", stepProgress.IsFinish);
            }

            // obj.OnHide is handed to the view as its hide callback.
            descriptionQuest.Init(title, desc, (RectTransform)obj.transform, obj.OnHide);
            obj.Init(descriptionQuest.transform, descriptionQuest.Draw);
        }
    }
}

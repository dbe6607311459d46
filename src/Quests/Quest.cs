/*
 * Design-time quest definition: id, icon, experience and item rewards, the conditions that
 * complete it, and interactable tutorial steps grouped into support and main lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using InteractableInterface;
using Quests.Enums;
using Things.Models;
using UnityEngine;
using UnityEngine.Serialization;

namespace Quests
{
    [Serializable]
    public class Quest
    {
        [FormerlySerializedAs("Name")] public string Uid;
        public Sprite Icon;
        public int Exp;
        public bool Message;
        public List<Ingredient> Rewards;
        public List<QuestConditionEntry> Conditions;
        public List<SelectSteps> InteractableSelect = new List<SelectSteps>();

        public int LastStepNumber()
        {
            // Counts every main step across all groups and adds 2. For example, groups with 3 and
            // 2 main steps give 7. QuestManager.Done reports this as the final tutorial step
            // number.
            return InteractableSelect.SelectMany(step => step.MainSteps, (step, main) => main).Count() + 2;
        }
    }
    
    [Serializable]
    public class SelectSteps
    {
        public List<Select> SupportSteps = new List<Select>();
        public List<Select> MainSteps = new List<Select>();
    }
}

/*
 * Runs one crafting station. It checks that the input cells hold a recipe's ingredients and that
 * the output cells can take its results, then turns elapsed time into whole crafts. Execute drives
 * the work: CalculateSteps caps how many crafts fit, Produce removes ingredients and then fills
 * output cells, and SetOutput reports each craft through the callback and one analytics event.
 * Progress carries leftover time between calls, so Recipe, Input, Output and Progress must all be
 * set before Execute runs.
 */
using System;
using System.Linq;
using Acme.Analytics;
using Containers.Models;
using Survival.Models;
using UnityEngine;

namespace Manufactures
{
    public class Manufacture : IManufacture
    {
        private readonly string _name;
        private readonly AnalyticsManager _analitics;
        /// <summary>
        /// Invoked once per result item with the item uid and the quantity produced.
        /// </summary>
        private readonly Action<string, int> _onCraft;

        /// <summary>
        /// Without a recipe this is 0.
        /// </summary>
        public int Duration => Recipe != null ? Recipe.Duration : 0;
        public StationRecipe Recipe { get; set; }
        public Cell[] Input { get; set; }
        public Cell[] Output { get; set; }
        public LongEntry Progress { get; set; }

        /// <summary>
        /// Time still needed to finish the current craft.
        /// </summary>
        public long Estimaged => Duration - Progress.Value;
        public float Percentage => (float)((double)Progress.Value / Duration);

        public Manufacture(string name, AnalyticsManager analitics, Action<string, int> onCraft)
        {
            _name = name;
            _analitics = analitics;
            _onCraft = onCraft;
        }

        /// <summary>
        /// Dereferences Recipe, so a recipe must be set. Every consumed ingredient needs a
        /// non-empty input cell holding at least Amount, and only the first matching cell counts.
        /// </summary>
        bool IsInputActual
        {
            get
            {
                foreach (var ingredient in Recipe.Consume)
                {
                    var cell = GetInput(ingredient.Thing.Uid);
                    if (cell == null) return false;
                    if (cell.Quantity < ingredient.Amount) return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Checks only existing stacks of each result. A result with no stack passes here even when
        /// no empty output cell is left, which CalculateSteps does check.
        /// </summary>
        bool IsOtputFit
        {
            get
            {
                foreach (var ingredient in Recipe.Result)
                {
                    var cell = GetOutput(ingredient.Thing.Uid);
                    if (cell == null) continue;
                    if (cell.Quantity + ingredient.Amount > ingredient.Item.StackSize) return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Spends delta time on crafting and returns the time it accounts for. Example with
        /// Duration 10, Progress 4 and delta 30: 34 / 10 gives 3 possible crafts. If materials
        /// allow only 2, it makes 2, resets Progress and returns 20 - 4 = 16. If they allow 5, it
        /// makes 3, keeps 34 % 30 = 4 as Progress and returns 30 - 4 = 26.
        /// </summary>
        public int Execute(int delta)
        {
            var steps = CalculateSteps();

            if (steps > -1)
            {
                var stepsFromProgress = (int)(delta + Progress.Value) / Recipe.Duration;

                if (stepsFromProgress >= steps)
                {
                    Produce(steps);
                    var used = steps * Recipe.Duration - (int)Progress.Value;
                    Progress.Value = 0;
                    return used;
                }
                else if (stepsFromProgress > 0)
                {
                    Produce(stepsFromProgress);
                    Progress.Value = (delta + Progress.Value) % (stepsFromProgress * Recipe.Duration);
                    return stepsFromProgress * Recipe.Duration - (int)Progress.Value;
                }
                else
                {
                    // There is not yet enough time for one craft, so the whole delta goes into
                    // Progress.
                    Progress.Value += delta;
                    return delta;
                }
            }

            // When no craft is possible, Progress is left untouched and the full delta is
            // returned.
            return delta;
        }

        void Produce(int count)
        {
            // Ingredients are removed before results are written.
            RemoveInput(count);
            SetOutput(count);
        }

        bool IsActual()
        {
            return IsInputActual && IsOtputFit;
        }

        /// <summary>
        /// Returns -1 when any ingredient is missing or short, or when any result cannot be placed.
        /// Otherwise it returns the smallest of the per-ingredient craft counts (quantity / amount)
        /// and the per-result caps. Min on an empty sequence throws, so the recipe needs at least
        /// one consumed entry and one result entry.
        /// </summary>
        int CalculateSteps()
        {
            var consumeSteps = new int[Recipe.Consume.Length];
            var resultSteps = new System.Collections.Generic.List<int>();
            // Each result that needs an empty cell uses up one from this count. Once the count
            // reaches zero, the post-decrement test returns -1, because GetOutputOrEmpty would
            // hand the same first empty cell to every such result.
            var empty = Output.Count(c => c.IsEmpty());


            for (var i = 0; i < Recipe.Consume.Length; i++)
            {
                var ingredient = Recipe.Consume[i];
                var cell = GetInput(ingredient.Thing.Uid);
                if (cell == null) return -1;
                if (cell.Quantity < ingredient.Amount) return -1;
                consumeSteps[i] = cell.Quantity / ingredient.Amount;
            }

            for (var i = 0; i < Recipe.Result.Length; i++)
            {
                var ingredient = Recipe.Result[i];
                var cell = GetOutputOrEmpty(ingredient.Thing.Uid);
                if (cell == null || (cell.IsEmpty() && empty-- == 0)) return -1;
                var quantity = cell.Quantity + ingredient.Amount;
                if (quantity > ingredient.Item.StackSize) return -1;
                var freeQuantity = ingredient.Item.StackSize - cell.Quantity;
                foreach (var steps in consumeSteps)
                {
                    // Example: StackSize 20, a stack of 5 and Amount 3 give freeQuantity 15 and
                    // freeSteps 5. With consumeSteps [4] the cap added is min(12, 5) = 5, and the
                    // final result is min(4, 5) = 4.
                    var freeSteps = freeQuantity / ingredient.Amount;
                    var summ = Mathf.Min(ingredient.Amount * steps, freeSteps);
                    resultSteps.Add(summ);
                }
            }

            return Mathf.Min(consumeSteps.Min(), resultSteps.Min());
        }

        public void Reset()
        {
            Progress.Value = 0;
        }

        public bool RecipeIsActual()
        {
            return Recipe != null && IsInputActual;
        }

        void SetOutput(int count)
        {
            if (count < 1) return;
            var analickDict = new System.Collections.Generic.Dictionary<string, object>()
            {
                {"name", _name}
            };
            var ind = 1;
            
            foreach (var ingredient in Recipe.Result)
            {
                var cell = GetOutputOrEmpty(ingredient.Thing.Uid);
                var quantity = count * ingredient.Amount;
                // An empty cell is initialised with the item, while a matching stack is added to.
                // After Set, the next result's lookup skips this cell because it is no longer
                // empty.
                if (cell.IsEmpty()) cell.Set(ingredient.Item, quantity, 0);
                else cell.Add(quantity);
                
                // Keys are numbered item1/quantity1, item2/quantity2 and so on, one pair per
                // result.
                analickDict.Add("item"+ind, ingredient.Item.Uid.Uid);
                analickDict.Add("quantity"+(ind++), quantity.ToString());
                
                _onCraft.Invoke(ingredient.Item.Uid.Uid, quantity);
            }
            _analitics.Event("game.craft.item.station", analickDict);
        }

        void RemoveInput(int count)
        {
            foreach (var ingredient in Recipe.Consume)
            {
                var cell = GetInput(ingredient.Thing.Uid);
                if (cell == null) continue;
                cell.Remove(count * ingredient.Amount);
            }
        }

        Cell GetInput(string uid)
        {
            // Returns only the first non-empty cell holding the item, so a quantity split over
            // several input cells counts just that one stack.
            return Input.FirstOrDefault((cell) => 
            {
                if (cell.IsEmpty()) return false;
                return cell.Thing.Uid.Uid == uid;
            });
        }

        Cell GetOutput(string uid)
        {
            return Output.FirstOrDefault((cell) => {
                if (cell.IsEmpty()) return false;
                return cell.Thing.Uid.Uid == uid; 
            });
        }

        Cell GetOutputOrEmpty(string uid)
        {
            var cell = Output.FirstOrDefault((c) =>
            {
                if (c.IsEmpty()) return false;
                return c.Thing.Uid.Uid == uid;
            });
            return cell ?? Output.FirstOrDefault((c) => c.IsEmpty());
        }
    }
}

/*
 * Turns elapsed time into crafted output for a station recipe, picking one random recipe result
 * for each finished cycle. Execute first asks CalculateSteps how many cycles the output cells can
 * still hold, then compares that with the cycles paid for by delta plus stored Progress. It
 * produces the smaller count through SetOutput and keeps any leftover time in Progress. Output
 * cells are found by GetOutputOrEmpty, which prefers a cell already holding the item and falls
 * back to the first empty one. OnCollect puts collected items into those same cells directly, and
 * each production run sends one analytics event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Acme.Analytics;
using Containers.Models;
using Survival.Models;
using Things.Models;

namespace Manufactures
{
    public class Collector : IManufacture
    {
        private readonly string _name;
        private readonly AnalyticsManager _analitics;
        private readonly System.Random _random;
        private int _oldAmount;
        
        public Collector(string name, AnalyticsManager analitics)
        {
            _name = name;
            _analitics = analitics;
            _random = new System.Random();
        }

        public StationRecipe Recipe { get; set; }
        public Cell[] Input { get; set; }
        public Cell[] Output { get; set; }
        public LongEntry Progress { get; set; }

        public long Estimaged => Duration - Progress.Value;
        public float Percentage => (float)Progress.Value / Duration;
        public int Duration => Recipe != null ? Recipe.Duration : 0;
        
        /// <summary>
        /// Items that fit neither a matching cell nor an empty cell are dropped without notice; an
        /// empty cell is filled with Put, and a non-empty one grows by SafeAdd.
        /// </summary>
        public void OnCollect(Item item, int count)
        {
            var output = GetOutputOrEmpty(item.Uid.Uid);
            if (output == null)
            {
                return;
            }

            if (output.Quantity == 0)
            {
                output.Put(item, count);
            }
            else
            {
                output.SafeAdd(count);
            }
        }

        public int Execute(int delta)
        {
            int steps = CalculateSteps();
            if (steps <= -1) //нет места для результата
                return delta;

            int possibleSteps = (int)(delta + Progress.Value) / Recipe.Duration; //высчитываем количество возможных шагов
            if (possibleSteps >= steps) //если шагов достаточно
            {
                Produce(steps); //делаем результат
                // Example: with Duration 10, Progress 3, delta 25 and room for 2 cycles, 28/10
                // gives 2 possible cycles, 2 are produced, 17 is returned and the progress is
                // cleared.
                var used = (steps * Recipe.Duration) - (int)Progress.Value;
                Progress.Value = 0; //обнуляем прогресс
                return used;
            }

            if (possibleSteps > 0)
            {
                Produce(possibleSteps);
                // Fewer than possibleSteps+1 durations fit, so the modulo leaves exactly the time
                // beyond the produced cycles. Example: with Duration 10, Progress 3, delta 25 and
                // room for 5, Progress becomes 28 % 20 = 8 and 12 is returned.
                Progress.Value = (delta + Progress.Value) % (possibleSteps * Recipe.Duration);
                return (possibleSteps * Recipe.Duration) - (int)Progress.Value;
            }

            // With not enough time for one cycle, all of delta is banked in Progress.
            Progress.Value += delta;
            return delta;
        }

        private void Produce(int count)
        {
            SetOutput(count);
        }

        private int CalculateSteps()
        {
            // Returns the smallest number of cycles any result can still take, or -1 when some
            // result has no cell or would overflow its stack after one cycle.
            var steps = new int[Recipe.Result.Length];
            // Free cells are counted because GetOutputOrEmpty keeps returning the same first empty
            // cell; with one empty cell and two new results, the second result gives -1.
            var empty = Output.Count(f => f.IsEmpty());
            
            for (var i = 0; i < Recipe.Result.Length; i++)
            {
                var ingredient = Recipe.Result[i];
                
                var output = GetOutputOrEmpty(ingredient.Thing.Uid);
                if (output == null || (output.IsEmpty() && empty-- == 0)) //свободной ячейки нет
                {
                    return -1;
                }
				
                var total = output.Quantity + ingredient.Amount; //краффтим
                if (total > ingredient.Item.StackSize) //если полученное кол-во больше стака
                {
                    return -1;
                }

                var freeSpace = ingredient.Item.StackSize - output.Quantity;
                // Example: StackSize 20, 5 already stored and Amount 4 give 15 / 4 = 3 cycles.
                var increment = freeSpace / ingredient.Amount;
                steps[i] = increment;
            }
            
            return steps.Min();
        }
        
        public void Reset()
        {
            Progress.Value = 0;
        }
        
        public bool RecipeIsActual()
        {
            return Recipe != null;
        }
        
        private void SetOutput(int count)
        {
	        if (count < 1)
	        {
		        return;
	        }
	        
	        var analytics = new Dictionary<string, object>
	        {
		        {
			        "name", _name
		        }
	        };
	        
	        var analiticsCount = 1;
	        for (int k = 0; k < count; k++)
	        {
		        // Each cycle yields one randomly chosen result, so its Amount is added once per
		        // cycle rather than multiplied by count.
		        var index = _random.Next(0, Recipe.Result.Length);
		        var ingredient = Recipe.Result[index];
                
		        var output = GetOutputOrEmpty(ingredient.Thing.Uid);

		        var number = ingredient.Amount;
		        if (output.IsEmpty())
		        {
			        output.Set(ingredient.Item, number, 0);
		        }
		        else
		        {
			        output.Add(number);
		        }
		        // The analytics keys run item1/quantity1, item2/quantity2 and so on, with one pair
		        // per cycle.
		        analytics.Add("item" + analiticsCount, ingredient.Item.Uid.Uid);
		        analytics.Add("quantity" + analiticsCount++, number.ToString());
	        }
	        
	        _analitics.Event("game.craft.item.station", analytics);
        }

        /// <summary>
        /// Unlike GetOutputOrEmpty, this never falls back to an empty cell and returns null when no
        /// cell holds the uid.
        /// </summary>
        private Cell GetOutput(string uid)
        {
            foreach (var cell in Output)
            {
                if (cell.IsEmpty()) continue;
                if (cell.Thing.Uid.Uid == uid)
                {
                    return cell;
                }
            }
            return null;
        }
        
        private Cell GetOutputOrEmpty(string uid)
        {
            var result = Output.FirstOrDefault(f =>
            {
                if (f.IsEmpty()) return false;
                return f.Thing.Uid.Uid == uid;
            });

            if (result == null)
            {
                result = Output.FirstOrDefault(f => f.IsEmpty());
            }

            return result;
        }
    }
}

/*
 * Consumes food and consumable items. It raises the consume signal for the item and, when the
 * item's consume data asks for removal, takes one unit away and can add a replacement item to the
 * container. Items come either from a given cell, which also records a statistic and shows thirst
 * and hunger messages, or straight from the container by id.
 */
using Acme.Analytics;
using Containers.Controllers;
using Statistics.Signals;
using Survival.Signals;
using Survival.Windows;
using Things.Enums;
using Things.Models;

namespace Survival.Windows
{
    public partial class Consumator
    {
        private readonly StackContainer _container;
        private readonly AnalyticsManager _analitics;
        private readonly Consume _consume;
        private readonly StatisticsInc _statisticsInc;
        private readonly EventMessage _eventMessage;
        
        public Consumator(
            StackContainer container, 
            AnalyticsManager analitics, 
            Consume consume, 
            StatisticsInc statisticsInc, 
            EventMessage eventMessage)
        {
            _container = container;
            _analitics = analitics;
            _consume = consume;
            _statisticsInc = statisticsInc;
            _eventMessage = eventMessage;
        }
        
        public bool Consumable(Item item)
        {
            // Null is not consumable, so callers can pass an empty cell's item without a separate
            // check.
            return item != null && (item.Kind == ThingClass.Food 
                            || item.Kind == ThingClass.Consumable);
        }

        public void Consume(Containers.Models.Cell cell)
        {
            if (cell == null) return;
            Item item = cell.Thing;
            if (item == null) return;
                
            // Apply runs first, so the consume signal fires even for items whose Remove flag is
            // false; those items stay in place and get no statistic or messages.
            if (Apply(item) && item.OnConsume.Remove)
            {
                _statisticsInc.Fire("item.use." + item.Uid.Uid);
                // A message is shown only for a positive gain, so Thirst 5 with Hunger 0 gives
                // only the thirst message.
                if (item.OnConsume.Thirst > 0) _eventMessage.Fire($"ThirstUp. + {item.OnConsume.Thirst}", EventMessageType.Status);
                if (item.OnConsume.Hunger > 0) _eventMessage.Fire($"HungerUp. + {item.OnConsume.Hunger}", EventMessageType.Status);
                // One unit leaves the cell in both branches; a non-empty Replacement then adds one
                // unit of that thing to the container.
                if (!string.IsNullOrEmpty(item.OnConsume.Replacement))
                {
                    cell.Remove(1);
                    _container.Put(new ThingType(item.OnConsume.Replacement), 1);
                }
                else
                {
                    cell.Remove(1);
                }
            }
        }
        
        public void Consume(Item item)
        {
            // A null item fails Consumable inside Apply, and && then keeps OnConsume from being
            // read. This path shows no statistic or messages.
            if (Apply(item) && item.OnConsume.Remove)
            {
                _container.Remove(item.Uid);
                if (!string.IsNullOrEmpty(item.OnConsume.Replacement))
                {
                    _container.Put(new ThingType(item.OnConsume.Replacement), 1);
                }
            }
        }
        
        private bool Apply(Item item)
        {
            if (!Consumable(item)) return false;
            
            _consume.Fire(item);
            
            return true;
        }
    }
}

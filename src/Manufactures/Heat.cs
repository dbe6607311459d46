/*
 * Fuel state for a heat source: stored calories are in Callories, fuel items are in the Input
 * cell, and Calorific is the number of calories per item. Consume draws delta and returns how much
 * was actually supplied.
 */
using Containers.Models;
using Survival.Models;
using UnityEngine;

namespace Manufactures
{
    public class Heat
    {
        public LongEntry CalloriesOld;
        public LongEntry Callories;
        public Cell Input;
        
        public int Amount => Input.Quantity * Calorific + (int)Callories.Value;
        public float Percentage { get {
                var calorific = Calorific;
                if (calorific == 0)
                {
                    return 0f;
                }

                return (float)Callories.Value / calorific;
            } }
        /// <summary>
        /// This is fixed at 0, so Amount equals the stored calories, Percentage is 0, and Consume
        /// returns from its second branch whenever stored calories do not exceed delta.
        /// </summary>
        public int Calorific => 0;
        
        public int Consume(int delta)
        {
            // Example: 50 stored with a delta of 20 leaves 30 and returns 20; 15 stored with a
            // delta of 20 returns 15 and clears the store.
            if (Callories.Value > delta)
            {
                Callories.Value -= delta;
                return delta;
            }
            
            if (Calorific == 0)
            {
                var res = (int)Callories.Value;
                Callories.Value = 0;
                return res;
            }
            
            var amount = Amount;
            if (amount > delta)
            {
                var quantity = amount - delta;
                // The divisor is kept at 1 or more so the remainder below never divides by zero.
                var denominator = Mathf.Max(Calorific, 1);

                if(quantity >= Calorific)
                {
                    Input.Set(Input.Thing, quantity / Calorific, 0);
                    if (Input.Quantity == 0)
                    {
                        Input.Reset();
                    }
                }
                else
                {
                    Input.Reset();
                }
                Callories.Value = quantity % denominator;

                return delta;
            }

            Input.Reset();
            Callories.Value = 0;
            return delta;
        }
    }
}

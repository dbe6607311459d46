/*
 * Pulls the Health, Hunger and Thirst statuses out of a list by uid and exposes them as fields or
 * by index.
 */
using System.Collections.Generic;
using System.Linq;

namespace Survival.Models
{
    [System.Serializable]
    public class PlayerStatus
    {
        public readonly Status Health;
        public readonly Status Hunger;
        public readonly Status Thirst;

        public PlayerStatus(List<Status> statuses)
        {
            // Single throws unless exactly one status carries each uid.
            Health = statuses.Single(x => x.Uid == "Health");
            Hunger = statuses.Single(x => x.Uid == "Hunger");
            Thirst = statuses.Single(x => x.Uid == "Thirst");
        }

        public Status this[int index]
        {
            // Index 0 or below gives Health, 1 gives Hunger, and anything higher gives Thirst.
            get { return index <= 0 ? Health : index == 1 ? Hunger : Thirst; }
        }
    }
}

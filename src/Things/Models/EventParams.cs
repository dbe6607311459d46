using System;
using UnityEngine;

namespace Things.Models
{
    [CreateAssetMenu (menuName = "Survival/EventsMessageParams", fileName = "EventMessageParams")]
    public class EventParams : ScriptableObject
    {
        /// <summary>The messages shown when a status falls to a level.</summary>
        public EventMessageParam[] Params;

        /// <summary>
        /// Serializable lets Unity save and edit the Params entries in the asset; without it the
        /// array's elements would not be serialized.
        /// </summary>
        [Serializable]
        public class EventMessageParam
        {
            /// <summary>The status's Uid ("Hunger", "Thirst").</summary>
            public string Status;
            /// <summary>The normalized level at or below which the message shows.</summary>
            public float Value;
            /// <summary>Appended to the status's Uid: the message's key.</summary>
            public string MessageKey;
            public string Condition;
        }
    }
}

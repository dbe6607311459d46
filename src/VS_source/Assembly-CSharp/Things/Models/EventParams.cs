using System;
using UnityEngine;

namespace Things.Models
{
    [CreateAssetMenu (menuName = "Survival/EventsMessageParams", fileName = "EventMessageParams")]
    public class EventParams : ScriptableObject
    {
        [Serializable]
        public class EventMessageParam
        {
        }
    }
}

// Stand-in for Unity (UnityEngine.Events: UnityEvent, UnityEvent<T...>, UnityAction...): real listener lists.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>Runtime listeners, called in the order they were added; a listener added twice runs twice.</summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        private readonly List<Delegate> _listeners = new List<Delegate>();

        /// <summary>A copy, so that listeners may add or remove listeners while being called.</summary>
        protected Delegate[] Listeners => _listeners.ToArray();

        protected void Add(Delegate call) => _listeners.Add(call);

        protected void Remove(Delegate call)
        {
            var i = _listeners.LastIndexOf(call);
            if (i >= 0) _listeners.RemoveAt(i);
        }

        public void RemoveAllListeners() => _listeners.Clear();
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void RemoveListener(UnityAction call) => Remove(call);

        public void Invoke()
        {
            foreach (UnityAction call in Listeners) call();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void RemoveListener(UnityAction<T0> call) => Remove(call);

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in Listeners) call(arg0);
        }
    }
}

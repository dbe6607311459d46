// Stand-in for Zenject 5 signals: Signal<..., TDerived>, declared with Container.DeclareSignal<TDerived>().
using System;
using System.Collections.Generic;

namespace Zenject
{
    /// <summary>
    /// Keeps, for each signal instance, a list of delegate listeners that the generic subclasses
    /// for zero to four arguments share. Listen and Fire throw a ZenjectException unless the
    /// internal Declared flag was set, but Unlisten skips that check. Adding a listener that is
    /// already present, or removing one that is absent, also throws. The + and - operators call
    /// Listen and Unlisten and return the same signal cast to TDerived.
    /// </summary>
    public abstract class SignalBase
    {
        // Set when DeclareSignal made this instance; a signal made any other way can't be used, as in Zenject.
        internal bool Declared;

        private protected void AssertDeclared()
        {
            if (!Declared)
                throw new ZenjectException($"Signal '{InjectContext.Name(GetType())}' was not declared: " +
                                           $"call Container.DeclareSignal<{GetType().Name}>() in an installer and inject it.");
        }
    }

    public abstract class SignalBase<TAction> : SignalBase where TAction : Delegate
    {
        private readonly List<TAction> _listeners = new List<TAction>();

        public int NumListeners => _listeners.Count;

        public void Listen(TAction listener)
        {
            AssertDeclared();
            if (_listeners.Contains(listener))
                throw new ZenjectException($"Tried to add method '{listener.Method.Name}' to signal '{GetType().Name}' but it has already been added");
            _listeners.Add(listener);
        }

        public void Unlisten(TAction listener)
        {
            if (!_listeners.Remove(listener))
                throw new ZenjectException($"Tried to remove method '{listener.Method.Name}' from signal '{GetType().Name}' without adding it first");
        }

        /// <summary>The listeners as they are when the signal fires: those added or removed meanwhile don't count.</summary>
        private protected TAction[] Listeners()
        {
            AssertDeclared();
            return _listeners.ToArray();
        }
    }

    public abstract class Signal<TDerived> : SignalBase<Action> where TDerived : Signal<TDerived>
    {
        public void Fire()
        {
            foreach (var listener in Listeners()) listener();
        }

        public static TDerived operator +(Signal<TDerived> signal, Action listener)
        {
            signal.Listen(listener);
            return (TDerived)signal;
        }

        public static TDerived operator -(Signal<TDerived> signal, Action listener)
        {
            signal.Unlisten(listener);
            return (TDerived)signal;
        }
    }

    public abstract class Signal<T1, TDerived> : SignalBase<Action<T1>> where TDerived : Signal<T1, TDerived>
    {
        public void Fire(T1 p1)
        {
            foreach (var listener in Listeners()) listener(p1);
        }

        public static TDerived operator +(Signal<T1, TDerived> signal, Action<T1> listener)
        {
            signal.Listen(listener);
            return (TDerived)signal;
        }

        public static TDerived operator -(Signal<T1, TDerived> signal, Action<T1> listener)
        {
            signal.Unlisten(listener);
            return (TDerived)signal;
        }
    }

    public abstract class Signal<T1, T2, TDerived> : SignalBase<Action<T1, T2>> where TDerived : Signal<T1, T2, TDerived>
    {
        public void Fire(T1 p1, T2 p2)
        {
            foreach (var listener in Listeners()) listener(p1, p2);
        }

        public static TDerived operator +(Signal<T1, T2, TDerived> signal, Action<T1, T2> listener)
        {
            signal.Listen(listener);
            return (TDerived)signal;
        }

        public static TDerived operator -(Signal<T1, T2, TDerived> signal, Action<T1, T2> listener)
        {
            signal.Unlisten(listener);
            return (TDerived)signal;
        }
    }

    public abstract class Signal<T1, T2, T3, TDerived> : SignalBase<Action<T1, T2, T3>> where TDerived : Signal<T1, T2, T3, TDerived>
    {
        public void Fire(T1 p1, T2 p2, T3 p3)
        {
            foreach (var listener in Listeners()) listener(p1, p2, p3);
        }

        public static TDerived operator +(Signal<T1, T2, T3, TDerived> signal, Action<T1, T2, T3> listener)
        {
            signal.Listen(listener);
            return (TDerived)signal;
        }

        public static TDerived operator -(Signal<T1, T2, T3, TDerived> signal, Action<T1, T2, T3> listener)
        {
            signal.Unlisten(listener);
            return (TDerived)signal;
        }
    }

    public abstract class Signal<T1, T2, T3, T4, TDerived> : SignalBase<Action<T1, T2, T3, T4>> where TDerived : Signal<T1, T2, T3, T4, TDerived>
    {
        public void Fire(T1 p1, T2 p2, T3 p3, T4 p4)
        {
            foreach (var listener in Listeners()) listener(p1, p2, p3, p4);
        }

        public static TDerived operator +(Signal<T1, T2, T3, T4, TDerived> signal, Action<T1, T2, T3, T4> listener)
        {
            signal.Listen(listener);
            return (TDerived)signal;
        }

        public static TDerived operator -(Signal<T1, T2, T3, T4, TDerived> signal, Action<T1, T2, T3, T4> listener)
        {
            signal.Unlisten(listener);
            return (TDerived)signal;
        }
    }

    /// <summary>Zenject 5 asks installers to bind it before declaring signals; here it only has to be bindable.</summary>
    public class SignalManager
    {
    }
}

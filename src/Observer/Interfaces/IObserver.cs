/*
 * A named value that listeners follow through Update; SetValue changes it.
 */
using System;

namespace Observer.Interfaces
{
    public interface IObserver<T>
    {
        event Action<T> Update;
        string Uid { get; }
        T Value { get; }
        void SetValue(T value);
    }
}

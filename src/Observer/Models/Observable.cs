/*
 * Holds one uid-named value and raises Update on every SetValue. Listen hooks the value to level
 * unload. Dispose then clears Update, asks the owner to drop the uid and unhooks itself, so Listen
 * must have run before Dispose.
 */
using Observer.Interfaces;
using System;
using LoadLevelManager.Signals;

namespace Observer.Models
{
    public class Observable<T> : Observer.Interfaces.IObserver<T>
    {
        public delegate void Remove<T>(string uid);

        public readonly bool DisposeInNewScene;

        /// <summary>
        /// Starts with a no-op handler. After Dispose it is null, which is why SetValue checks for
        /// null.
        /// </summary>
        public event Action<T> Update = (arg1) => { };

        private UnloadLevel _unloadLevel;
        private Remove<T> _remove;

        public Observable(string uid, bool disposeInNewScene = true)
        {
            DisposeInNewScene = disposeInNewScene;
            Uid = uid;
        }

        public string Uid { get; private set; }
        public T Value { get; private set; }

        public void SetValue(T value)
        {
            Value = value;
            if (Update != null) Update(Value);
        }

        public void Listen(UnloadLevel unloadLevel, Remove<T> remove)
        {
            _remove = remove;
            _unloadLevel = unloadLevel;
            _unloadLevel.Listen(Dispose);
        }

        public void Dispose()
        {
            Update = null;
            _remove(Uid);
            _unloadLevel.Unlisten(Dispose);
        }
    }
}

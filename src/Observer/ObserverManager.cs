/*
 * Keeps a registry of Observable instances keyed by value type and then by uid, so each type/uid
 * pair maps to one shared instance. GetObserver creates and registers an instance on its first
 * request. Instances marked DisposeInNewScene remove themselves from the registry when the level
 * unloads.
 */
using System;
using System.Collections.Generic;
using Observer.Interfaces;
using Observer.Models;
using LoadLevelManager.Signals;

namespace Observer
{
    public class ObserverManager
    {
        private Dictionary<Type, Dictionary<string, object>> _typesObservable = new Dictionary<Type, Dictionary<string, object>>();

        private readonly UnloadLevel _unLoadLevel;
        private Action _remove;

        public ObserverManager(UnloadLevel unLoadLevel)
        {
            _unLoadLevel = unLoadLevel;
        }

        /// <summary>
        /// Takes the observable by ref because, on a duplicate uid, the caller's variable is
        /// replaced with the stored instance and the new instance's unload hook is removed.
        /// </summary>
        public void RegisterObservable<T>(ref Observable<T> observable)
        {
            if (observable.DisposeInNewScene)
                observable.Listen(_unLoadLevel, Remove<T>);

            if (_typesObservable.ContainsKey(typeof(T)))
            {
                var subDictionary = _typesObservable[typeof(T)];
                if (subDictionary.ContainsKey(observable.Uid))
                {
                    D.Warning("[ObserverManager] Dublicate key added: " + observable.Uid);
                    if (observable.DisposeInNewScene)
                        _unLoadLevel.Unlisten(observable.Dispose);
                     observable = (Observable<T>)subDictionary[observable.Uid];
                }
                else
                    subDictionary.Add(observable.Uid, observable);
            }
            else
            {
                var subDictionary = new Dictionary<string, object> { { observable.Uid, observable } };
                _typesObservable.Add(typeof(T), subDictionary);
            }
        }

        /// <summary>
        /// Example: calling GetObserver&lt;int&gt;("hp") twice returns the same instance, and the
        /// second call skips creation.
        /// </summary>
        public Interfaces.IObserver<T> GetObserver<T>(string uid)
        {
            if (!_typesObservable.ContainsKey(typeof(T)))
            {
                var observable = new Observable<T>(uid);
                RegisterObservable(ref observable);
            }
            else if (!_typesObservable[typeof(T)].ContainsKey(uid))
            {
                var observable = new Observable<T>(uid);
                RegisterObservable(ref observable);
            }
            return _typesObservable[typeof(T)][uid] as Interfaces.IObserver<T>;
        }

        /// <summary>
        /// Removes only the uid. The type's sub-dictionary stays, even when it is empty.
        /// </summary>
        private void Remove<T>(string uid)
        {
            _typesObservable[typeof(T)].Remove(uid);
        }
    }
}

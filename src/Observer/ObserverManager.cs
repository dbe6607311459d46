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

        public void RegisterObservable<T>(ref Observable<T> obj)
        {
            if (obj.DisposeInNewScene)
                obj.Listen(_unLoadLevel, Remove<T>);

            if (_typesObservable.ContainsKey(typeof(T)))
            {
                var subDictionary = _typesObservable[typeof(T)];
                if (subDictionary.ContainsKey(obj.Uid))
                {
                    D.Warning("[ObserverManager] Dublicate key added: " + obj.Uid);
                    if (obj.DisposeInNewScene)
                        _unLoadLevel.Unlisten(obj.Dispose);
                     obj = (Observable<T>)subDictionary[obj.Uid];
                }
                else
                    subDictionary.Add(obj.Uid, obj);
            }
            else
            {
                var subDictionary = new Dictionary<string, object> { { obj.Uid, obj } };
                _typesObservable.Add(typeof(T), subDictionary);
            }
        }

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

        private void Remove<T>(string uid)
        {
            _typesObservable[typeof(T)].Remove(uid);
        }
    }
}

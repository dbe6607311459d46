/*
 * Hands out one signal per window-manager type. Firing the signal resolves that manager from the
 * container and opens it on the NavigationStack. Each signal is declared and given its listener
 * only on the first request, then cached.
 */
using System;
using System.Collections.Generic;
using Acme.Gui.Interfaces;
using Acme.Gui.Signals;
using Zenject;

namespace Acme.Gui.Controllers
{
    /// <summary>
    /// Gives the signal that opens a window manager (bound in the scene) on the NavigationStack, declaring it the
    /// first time it is asked for; and how many windows are open.
    /// </summary>
    public class WindowsController
    {
        private readonly DiContainer _container;
        private readonly NavigationStack _stack;
        /// <summary>
        /// One resolved signal per signal type, so repeated requests neither declare it again nor
        /// stack extra listeners.
        /// </summary>
        private readonly Dictionary<Type, SignalBase> _signals = new Dictionary<Type, SignalBase>();

        public WindowsController(DiContainer container, NavigationStack stack)
        {
            _container = container;
            _stack = stack;
        }

        public OpenSignal<TManager> Window<TManager>() where TManager : IWindowManager
        {
            var signal = Declared<OpenSignal<TManager>>(out var created);
            // The manager is resolved each time the signal fires, not when the signal is first
            // requested.
            if (created) signal.Listen(() => _stack.Open(_container.Resolve<TManager>()));
            return signal;
        }

        public OpenSignal<TManager, TArg> Window<TManager, TArg>() where TManager : IWindowManager, IOpen<TArg>
        {
            var signal = Declared<OpenSignal<TManager, TArg>>(out var created);
            if (created)
                signal.Listen(value =>
                {
                    var window = _container.Resolve<TManager>();
                    // The manager receives the value through Open before the stack shows it.
                    window.Open(value);
                    _stack.Open(window);
                });
            return signal;
        }

        public int OpenWindows()
        {
            return _stack.Count;
        }

        private TSignal Declared<TSignal>(out bool created) where TSignal : SignalBase
        {
            // created is true only when this signal type has no cached entry yet.
            created = !_signals.TryGetValue(typeof(TSignal), out var signal);
            if (created)
            {
                _container.DeclareSignal<TSignal>();
                _signals[typeof(TSignal)] = signal = _container.Resolve<TSignal>();
            }
            return (TSignal)signal;
        }
    }
}

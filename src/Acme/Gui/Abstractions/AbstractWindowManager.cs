using System;
using Acme.Gui.Interfaces;

namespace Acme.Gui.Abstractions
{
    /// <summary>
    /// A window over its view: Show puts the view up and then listens (Listen), Hide stops listening (Unlisten)
    /// and takes the view down, then calls onComplete (which may be null).
    /// </summary>
    public abstract class AbstractWindowManager : IWindowManager
    {
        private readonly IWindowPrefab _windowPrefab;

        protected AbstractWindowManager(IWindowPrefab view)
        {
            _windowPrefab = view;
        }

        public virtual void Show()
        {
            _windowPrefab.Show(Listen);
        }

        public virtual void Hide(Action onComplete)
        {
            Unlisten();
            _windowPrefab.Hide(() => onComplete?.Invoke());
        }

        public abstract void Listen();

        public virtual void Unlisten()
        {
            _windowPrefab.Unlisten();
        }
    }
}

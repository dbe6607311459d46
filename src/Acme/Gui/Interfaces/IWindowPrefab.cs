using System;

namespace Acme.Gui.Interfaces
{
    /// <summary>The view of a window: shown (then its manager listens), hidden, unlistened.</summary>
    public interface IWindowPrefab
    {
        void Show(Action listen);

        void Hide(Action onComplete);

        void Unlisten();
    }
}

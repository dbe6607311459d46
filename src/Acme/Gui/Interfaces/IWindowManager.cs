using System;

namespace Acme.Gui.Interfaces
{
    /// <summary>A window the NavigationStack opens and closes: Show puts its view up and listens, Hide takes it down.</summary>
    public interface IWindowManager
    {
        void Show();

        void Hide(Action onComplete);
    }
}

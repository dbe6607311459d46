using System;

namespace InteractableInterface.Interfaces
{
    /// <summary>A window of the interactable tree: its uid is one part of its components' paths.</summary>
    public interface IInteractableWindow
    {
        string WindowUid { get; }
        bool IsActive { get; }
        /// <summary>onUpdate runs when the window shows or hides.</summary>
        void Listen(Action onUpdate);
        void Unlisten();
    }
}

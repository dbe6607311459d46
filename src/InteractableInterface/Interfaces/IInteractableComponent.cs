using System;

namespace InteractableInterface.Interfaces
{
    /// <summary>A UI element the tutorial can point at: found in its window's hierarchy by WindowData.</summary>
    public interface IInteractableComponent
    {
        string ComponentUid { get; }
        /// <summary>The path of the window it lies in, set when the tree is read.</summary>
        string Path { get; set; }
        /// <summary>True when the element highlights itself (Select/Deselect); else the view's pointer marks it.</summary>
        bool IsCustomizedSelect { get; }
        bool IsSelected { get; set; }
        /// <summary>onPress(path, componentUid) runs when the player presses the element.</summary>
        void Listen(Action<string, string> onPress);
        void Unlisten();
        void Select();
        void Deselect();
        void SetComponentUid(string uid);
    }
}

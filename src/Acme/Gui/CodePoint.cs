using Acme.Gui.Controllers;
using Acme.Gui.Interfaces;
using Zenject;

namespace Acme.Gui
{
    /// <summary>The scene's entry window (the IWindowManager bound for it), opened when the scene starts.</summary>
    public class CodePoint<T> : IInitializable where T : IWindowManager
    {
        private readonly IWindowManager _window;
        private readonly NavigationStack _stack;

        public CodePoint(IWindowManager window, NavigationStack stack)
        {
            _window = window;
            _stack = stack;
        }

        public void Initialize()
        {
            _stack.Open(_window);
        }
    }
}

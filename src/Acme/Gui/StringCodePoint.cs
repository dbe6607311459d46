using Acme.Gui.Controllers;
using Acme.Gui.Interfaces;
using Zenject;

namespace Acme.Gui
{
    /// <summary>The scene's entry window that opens with a string (IOpen&lt;string&gt;), opened when the scene starts
    /// with nothing in particular to show (an empty string).</summary>
    public class StringCodePoint<T> : IInitializable where T : IWindowManager, IOpen<string>
    {
        private readonly IWindowManager _window;
        private readonly NavigationStack _stack;

        public StringCodePoint(IWindowManager window, NavigationStack stack)
        {
            _window = window;
            _stack = stack;
        }

        public void Initialize()
        {
            ((IOpen<string>)_window).Open(string.Empty);
            _stack.Open(_window);
        }
    }
}

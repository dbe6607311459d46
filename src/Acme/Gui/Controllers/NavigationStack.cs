using System;
using System.Collections.Generic;
using Acme.Gui.Interfaces;
using Acme.Gui.Signals;
using UnityEngine;
using Zenject;

namespace Acme.Gui.Controllers
{
    /// <summary>
    /// The open windows, the last one on top. Opening a window hides the windows showing beneath it, unless it is
    /// a popup (IPopUp), which opens over them; OnBack closes the top window and shows again those it hid (a popup
    /// opened in the same frame, the alert that the window going back gives, stays and the window beneath it closes).
    /// </summary>
    public class NavigationStack : IInitializable, IDisposable
    {
        private readonly OnBack _onBack;
        private readonly List<Entry> _windows = new List<Entry>();

        public NavigationStack(OnBack onBack)
        {
            _onBack = onBack;
        }

        public int Count => _windows.Count;

        public void Initialize()
        {
            _onBack.Listen(Back);
        }

        public void Dispose()
        {
            _onBack.Unlisten(Back);
        }

        public void Open(IWindowManager window)
        {
            var index = _windows.FindIndex(entry => entry.Window == window);
            if (index >= 0)
            {
                // Already open: the windows above it close.
                while (_windows.Count > index + 1) Close(_windows.Count - 1);
                return;
            }

            var opened = new Entry(window);
            if (!(window is IPopUp))
            {
                for (var i = _windows.Count - 1; i >= 0 && !_windows[i].Hidden; i--)
                {
                    var below = _windows[i];
                    below.Hidden = true;
                    below.Window.Hide(null);
                    opened.Covered.Insert(0, below);
                    if (!(below.Window is IPopUp)) break;
                }
            }

            _windows.Add(opened);
            window.Show();
        }

        private void Back()
        {
            // A popup opened in this frame (an alert that the window going back gives) stays over it.
            var top = _windows.Count - 1;
            Close(top > 0 && _windows[top].Window is IPopUp && _windows[top].Frame == Time.frameCount ? top - 1 : top);
        }

        private void Close(int index)
        {
            // The scene's entry window stays.
            if (index < 1) return;

            var closed = _windows[index];
            _windows.RemoveAt(index);
            closed.Window.Hide(null);
            foreach (var below in closed.Covered)
            {
                below.Hidden = false;
                below.Window.Show();
            }
        }

        private class Entry
        {
            public readonly IWindowManager Window;
            public readonly List<Entry> Covered = new List<Entry>();
            public readonly int Frame = Time.frameCount;
            public bool Hidden;

            public Entry(IWindowManager window)
            {
                Window = window;
            }
        }
    }
}

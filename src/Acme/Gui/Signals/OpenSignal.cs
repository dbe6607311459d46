using Acme.Gui.Interfaces;
using Zenject;

namespace Acme.Gui.Signals
{
    /// <summary>Opens the window TManager; WindowsController.Window&lt;TManager&gt;() declares and gives it.</summary>
    public class OpenSignal<TManager> : Signal<OpenSignal<TManager>>
        where TManager : IWindowManager
    {
    }

    /// <summary>Opens the window TManager with an argument (IOpen&lt;TArg&gt;.Open runs before the window shows).</summary>
    public class OpenSignal<TManager, TArg> : Signal<TArg, OpenSignal<TManager, TArg>>
        where TManager : IWindowManager, IOpen<TArg>
    {
    }
}

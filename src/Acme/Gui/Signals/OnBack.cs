using Zenject;

namespace Acme.Gui.Signals
{
    /// <summary>Closes the top window of the NavigationStack (declare it in the scene's installer).</summary>
    public class OnBack : Signal<OnBack>
    {
    }
}

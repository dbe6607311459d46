using Acme.Gui.Interfaces;

namespace Acme.Gui.Abstractions
{
    /// <summary>A window view made of panels: each panel is attached into it and detached from it.</summary>
    public abstract class AbstractPanelWindowPrefab : AbstractWindowPrefab, IPanelContainer
    {
        public abstract void Attach(IPanel panel);

        public abstract void Detach(IPanel panel);
    }
}

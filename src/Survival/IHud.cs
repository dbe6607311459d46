using Acme.Gui.Interfaces;

namespace Survival
{
    /// <summary>A panel of the in-game HUD window (HudPanelManager attaches every one bound).</summary>
    public interface IHud : IPanel
    {
    }
}

using Acme.Gui.Interfaces;

namespace Survival
{
    /// <summary>A panel of the backpack window (BackpackManager shows the one named by its Uid).</summary>
    public interface IBackpack : IPanel
    {
    }
}

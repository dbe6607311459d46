using Acme.Gui.Interfaces;

namespace Survival.Interfaces
{
    /// <summary>A panel of the crafting window (CraftingManager finds its panels by Uid).</summary>
    public interface ICrafting : IPanel
    {
    }
}

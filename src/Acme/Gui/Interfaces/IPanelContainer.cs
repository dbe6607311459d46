namespace Acme.Gui.Interfaces
{
    /// <summary>A window view that holds panels.</summary>
    public interface IPanelContainer : IWindowPrefab
    {
        void Attach(IPanel panel);
    }
}

namespace Acme.Gui.Interfaces
{
    /// <summary>A window opened with an argument (WindowsController.Window&lt;TManager, T&gt;): Open runs before it shows.</summary>
    public interface IOpen<in T>
    {
        void Open(T value);
    }
}

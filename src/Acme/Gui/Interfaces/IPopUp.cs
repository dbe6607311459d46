namespace Acme.Gui.Interfaces
{
    /// <summary>Marks a window that opens over the current one, which stays open beneath it.</summary>
    public interface IPopUp
    {
    }
}

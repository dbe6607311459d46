namespace Survival.Widgets.UI.Button.Interfaces
{
    /// <summary>A button in the world (on the map's markers) that the world raycaster clicks.</summary>
    public interface IWorldButton
    {
        /// <summary>
        /// Called once per click, with no pointer data.
        /// </summary>
        void OnClick();
    }
}

using UnityEngine;

namespace Survival.Map
{
    /// <summary>A place on the world map: the map zooms to its position, listens to its view while zoomed in and
    /// shows or hides its view's canvas.</summary>
    public interface ILocation
    {
        /// <summary>
        /// Markers and MarkerManager find a location by this value, so it must be unique.
        /// </summary>
        string Uid { get; }

        Vector3 GetPosition();

        void Listen();

        void Unlisten();

        void SetState(bool state);
    }
}

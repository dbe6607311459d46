/*
 * Zenject signal type whose single parameter is a Marker.
 */
using Markers.Models;
using Zenject;

namespace Markers.Signals
{
    public class ListenMarker : Signal<Marker, ListenMarker>
    {
    }
}

/*
 * Zenject signal type carrying a Marker, distinct from ListenMarker.
 */
using Markers.Models;
using Zenject;

namespace Markers.Signals
{
    public class UnlistenMarker : Signal<Marker, UnlistenMarker>
    {
    }
}

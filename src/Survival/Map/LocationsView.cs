/*
 * Panel that holds the map markers passed to Listen and subscribes each one to the marker
 * callback. Unlisten and ShowMarkers walk the list stored by Listen, so Listen must be called
 * before either of them.
 */
using System;
using System.Collections.Generic;
using Acme.Gui.Abstractions;
using Acme.Gui.Interfaces;

namespace Survival.Map
{
    public partial class LocationsView : AbstractPanel
    {
        private List<MarkerView> _markers;

        public void Listen(Action<string> onMarker, List<MarkerView> markers)
        {
            _markers = markers;

            foreach (var marker in _markers)
            {
                marker.Listen(onMarker);
            }
        }

        public override void Unlisten()
        {
            foreach (var marker in _markers)
            {
                marker.Unlisten();
            }
        }

        public void ShowMarkers(bool state)
        {
            foreach (var marker in _markers)
            {
                marker.Show(state);
            }
        }
    }
}

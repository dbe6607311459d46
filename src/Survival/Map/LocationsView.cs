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

            foreach (var VARIABLE in _markers)
            {
                VARIABLE.Listen(onMarker);
            }
        }

        public override void Unlisten()
        {
            foreach (var VARIABLE in _markers)
            {
                VARIABLE.Unlisten();
            }
        }

        public void ShowMarkers(bool state)
        {
            foreach (var VARIABLE in _markers)
            {
                VARIABLE.Show(state);
            }
        }
    }
}

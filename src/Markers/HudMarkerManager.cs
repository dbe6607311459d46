using System;
using Markers.Models;
using Markers.Signals;
using Survival;
using UnityEngine;

namespace Markers
{
    // Feeds the HUD's markers: a Marker fired with ListenMarker appears on UIHudMarkerView, one fired with
    // UnlistenMarker goes. The view is a panel of the HUD window, shown while the HUD is.
    public class HudMarkerManager : IHud, IDisposable
    {
        private readonly UIHudMarkerView _view;
        private readonly ListenMarker _listenMarker;
        private readonly UnlistenMarker _unlistenMarker;

        public HudMarkerManager(UIHudMarkerView view, ListenMarker listenMarker, UnlistenMarker unlistenMarker)
        {
            _view = view;
            _listenMarker = listenMarker;
            _unlistenMarker = unlistenMarker;
            _listenMarker.Listen(OnListen);
            _unlistenMarker.Listen(OnUnlisten);
        }

        public string Uid => "Markers";

        private void OnListen(Marker marker)
        {
            _view.OnCreate(marker);
        }

        private void OnUnlisten(Marker marker)
        {
            _view.OnRemove(marker);
        }

        public void Attach(Transform parent)
        {
            _view.Attach(parent);
        }

        public void Detach()
        {
            _view.Detach();
        }

        public void Listen()
        {
        }

        public void Unlisten()
        {
        }

        public void Dispose()
        {
            _listenMarker.Unlisten(OnListen);
            _unlistenMarker.Unlisten(OnUnlisten);
        }
    }
}

/*
 * Builds one location controller and one world-space marker for each entry in the locations
 * database, then turns marker clicks and LookAt signals into ZoomIn signals for the matching
 * location. While the markers are hidden, those clicks are ignored. Focus zooms to a location by
 * Uid without that check.
 */
using System;
using System.Collections.Generic;
using Acme.Gui.Interfaces;
using Acme.Helpers;
using Installers;
using LoadLevelManager;
using UnityEngine;
using Zenject;

namespace Survival.Map
{
    public partial class MarkerManager : IMap, IPanel
    {
        /// <summary>
        /// The markers and locations are added together in the constructor, so index i of each list
        /// refers to the same database entry.
        /// </summary>
        private readonly List<MarkerView> _markers;
        private readonly List<ILocation> _locations;
        private readonly LocationsDb _dataBase;
        private readonly LocationsView _view;
        private readonly MapSignals.ZoomIn _zoomIn;
        private readonly MapSignals.LookAt _lookAt;
        private readonly LocationFactory _factory;
        /// <summary>
        /// Starts true, and ShowMarkers updates it. OnMarker checks it so that clicks do nothing
        /// while zoomed in.
        /// </summary>
        private bool _isMarkerVisible;

        public MarkerManager(LocationsDb dataBase, LocationsView view, MapSignals.ZoomIn zoomIn, MapSignals.LookAt lookAt, LocationFactory factory)
        {
            _markers = new List<MarkerView>();
            _locations = new List<ILocation>();
            _isMarkerVisible = true;
            
            _dataBase = dataBase;
            _view = view;
            _zoomIn = zoomIn;
            _lookAt = lookAt;
            _factory = factory;

            foreach (var locationView in _dataBase.Locations)
            {
                // The factory creates the controller from the database entry's Uid. The marker
                // then copies that controller's position and Uid in Set.
                var controller = _factory.Create(locationView.Uid);
                _locations.Add(controller);
                
                var marker = UnityEngine.Object.Instantiate(_dataBase.MarkerPrefab);
                _markers.Add(marker);
                marker.Set(controller);
                GameObjectHelpers.Activate(marker);
                marker.Show(true);
                marker.SetIcon(locationView.MarkerSprite);
                // A world-space canvas needs an event camera for its buttons to get pointer
                // events, so the main camera is assigned here.
                marker.GetComponent<Canvas>().worldCamera = Camera.main;
                // Moving the marker to the end of its sibling order places it after the objects
                // created before it.
                marker.transform.SetAsLastSibling();
            }
        }

        public string Uid => "Locations";

        public void Attach(UnityEngine.Transform parent)
        {
            _view.Attach(parent);
        }

        public void Detach()
        {
            _view.Detach();
        }

        public void Listen()
        {
            _lookAt.Listen(OnMarker);
            _view.Listen(OnMarker, _markers);
        }

        public void Unlisten()
        {
            _lookAt.Unlisten(OnMarker);
            _view.Unlisten();
        }

        public void ShowMarkers(bool state)
        {
            _isMarkerVisible = state;
            _view.ShowMarkers(state);
        }

        /// <summary>
        /// List.Find returns the first location with the Uid, or null if none matches.
        /// </summary>
        private void OnMarker(string uid)
        {
            if (!_isMarkerVisible)
                return;
            
            _zoomIn.Fire(_locations.Find(f => f.Uid == uid));
        }

        /// <summary>
        /// Unlike OnMarker, this fires whether or not the markers are visible.
        /// </summary>
        public void Focus(string uid)
        {
            _zoomIn.Fire(_locations.Find(f => f.Uid == uid));
        }
    }
}

/*
 * Turns a list of drop containers into map markers and keeps them in step with those containers.
 * Each container gets a marker keyed by its GameObject instance ID and placed half a unit above
 * it. The marker is announced through the listen signal and kept in a local list. The callback
 * given to each marker opens its container and fires the pickup signal. Destroying a container
 * withdraws its marker and removes it from the list. On level unload, Dispose withdraws every
 * marker still in the list.
 */
using System.Collections.Generic;
using LoadLevelManager.Signals;
using Markers.Models;
using Markers.Signals;
using Survival.Models;
using Survival.Components;
using Survival.Controllers;
using Survival.Views;
using UnityEngine;
using Zenject;

namespace Installers
{
    public partial class MarkerInstaller : IInitializable
    {
        #region Constructor

        private readonly ListenMarker _listenMarker;
        private readonly UnlistenMarker _unlistenMarker;
        private readonly OnPickupDropContainer _onPickupDropContainer;
        private readonly UnloadLevel _onUnloadLevel;
        private readonly DropContainerManager _dropContainerManager;
        /// <summary>
        /// Holds only markers whose containers have not been destroyed; GetMarkerIndex and Dispose
        /// read it.
        /// </summary>
        private readonly List<Marker> _markers;
        private List<Marker> _addMarkers;

        public MarkerInstaller(ListenMarker listenMarker, UnloadLevel onUnloadLevel,
            DropContainerManager dropContainerManager, UnlistenMarker unlistenMarker,
            OnPickupDropContainer onPickupDropContainer)
        {
            _markers = new List<Marker>();
            _addMarkers = new List<Marker>();
            _listenMarker = listenMarker;
            _unlistenMarker = unlistenMarker;
            _onPickupDropContainer = onPickupDropContainer;
            _onUnloadLevel = onUnloadLevel;
            _dropContainerManager = dropContainerManager;
        }

        public void Initialize()
        {
        }

        public void CreateMarkers(List<DropContainerComponent> pickables, bool tutorial)
        {
            // Dispose is subscribed here rather than in the constructor, so unload cleanup covers
            // markers made by this call.
            _onUnloadLevel.Listen(Dispose);
            // Tutorial markers get 10, all others 3.
            int price = !tutorial ? 3 : 10;
            for (var i = 0; i < pickables.Count; i++)
            {
                var pickable = pickables[i].gameObject;
                // A C# for-loop variable is shared by all iterations, so without this copy every
                // callback would read pickables.Count after the loop ends and index past the list.
                var index = i;
                // The Uid is the instance ID as a string, the same key GetMarkerIndex searches by.
                Marker marker = new Marker(pickable.GetInstanceID().ToString(), "icon_loot_01",
                    pickable.transform.position + Vector3.up * 0.5f, price,
                    new Color(0.15294118f, 0.654902f, 0.019607844f, 1f),
                    new Color(0.15294118f, 0.654902f, 0.019607844f, 1f), false, true, false, () =>
                    {
                        PickUp(pickables[index]);
                    });
                if (tutorial)
                {
                    marker.WithArrow = true;
                    marker.SupportUid = "TutorialDrop";
                }

                _listenMarker.Fire(marker);
                _markers.Add(marker);
                // Capturing this marker lets the destroy handler withdraw exactly the marker
                // belonging to this container.
                pickables[i].OnDestroy += () =>
                {
                    _unlistenMarker.Fire(marker);
                    _markers.Remove(marker);
                };
            }
        }

        private void PickUp(DropContainerComponent pickable)
        {
            _dropContainerManager.OpenContainer(pickable.gameObject);
            _onPickupDropContainer.Fire(pickable);
        }

        /// <summary>
        /// Gives the marker's current position in _markers, or -1 with no match; positions shift
        /// down as destroyed containers remove earlier markers.
        /// </summary>
        public int GetMarkerIndex(DropContainerComponent drop)
        {
            if (_markers == null)
            {
                return -1;
            }

            var marker = _markers.Find(x => x.Uid == drop.gameObject.GetInstanceID().ToString());

            if (marker == null)
            {
                return -1;
            }

            return _markers.IndexOf(marker);
        }

        /// <summary>
        /// Withdraws every marker still tracked, then unsubscribes so a later unload does not run
        /// this again.
        /// </summary>
        private void Dispose()
        {
            for (var i = 0; i < _markers.Count; i++)
            {
                _unlistenMarker.Fire(_markers[i]);
            }

            _onUnloadLevel.Unlisten(Dispose);
        }

        #endregion
    }
}

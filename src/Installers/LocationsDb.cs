/*
 * Settings asset that exposes the map's location views and its marker prefab, both assigned in the
 * editor and read-only from code.
 */
using System;
using Survival.Map;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Installers
{
    [CreateAssetMenu(menuName = "Settings/Map settings", fileName = "LocationsDb")]
    public class LocationsDb : ScriptableObject
    {
        [SerializeField]
        private LocationView[] _locations;

        [SerializeField]
        private MarkerView _markerPrefab;

        public LocationView[] Locations => _locations;

        public MarkerView MarkerPrefab => _markerPrefab;
    }
}

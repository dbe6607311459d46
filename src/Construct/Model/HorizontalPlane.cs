using UnityEngine;

namespace Construct.Model
{
    /// <summary>The floor of the storey the player looks from, as a plane a look can hit.</summary>
    public class HorizontalPlane
    {
        private readonly Coordinates.Settings _settings;

        public HorizontalPlane(Coordinates.Settings settings)
        {
            _settings = settings;
        }

        /// <summary>Where a look from the origin, turned by the rotation, meets the floor; false when it looks up.</summary>
        public bool Cast(Vector3 origin, Quaternion rotation, out Vector3 point)
        {
            var direction = rotation * Vector3.forward;
            var height = Mathf.Floor(origin.y / _settings.Height) * _settings.Height;
            if (direction.y >= -0.0001f)
            {
                point = Vector3.zero;
                return false;
            }

            point = origin + direction * ((height - origin.y) / direction.y);
            return true;
        }
    }
}

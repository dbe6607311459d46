/*
 * Finds what the camera is looking at. Both casts fire a ray through the screen centre of
 * Camera.main, cached at construction, and return component T from the hit collider, or null when
 * nothing on the mask is hit.
 */
using UnityEngine;

namespace Survival.Helpers
{
    public class Caster
    {
        private readonly Camera _camera;
        public Caster()
        {
            _screenCenter = new Vector3(Screen.width*0.5f, Screen.height*0.5f, 0);
            _camera = Camera.main;
        }

        private Vector3 _screenCenter;
        
        public T SphereCast<T>(float distance, LayerMask mask) where T : Object
        {
            var ray = _camera.ScreenPointToRay(new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0));
            RaycastHit hit;
            // A 0.5-radius sphere is tried over half the distance first, and only if it misses
            // does a plain ray check the full distance; distance 4 tries the sphere to 2, then the
            // ray to 4.
            if (!Physics.SphereCast(ray, 0.5f, out hit, distance * 0.5f, (int) mask) && !Physics.Raycast(ray, out hit, distance, (int) mask))
            {
                return null;
            }
            
            return hit.collider.GetComponent<T>();
        }

        public T Cast<T>(float distance, LayerMask mask) where T : Object
        {
            var ray = _camera.ScreenPointToRay(new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0));
            RaycastHit hit;
            if (!Physics.Raycast(ray, out hit, distance, (int) mask))
            {
                return null;
            }
            
            return hit.collider.GetComponent<T>();
        }
    }
}

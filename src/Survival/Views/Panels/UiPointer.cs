/*
 * Wraps the main camera's world-to-screen projection and records the screen centre once, at
 * construction, so later resolution changes are not reflected.
 */
using UnityEngine;

namespace Survival.Views.Panels
{
    public class UiPointer
    {
        private readonly Camera _uiCamera;

        public UiPointer()
        {
            _uiCamera = Camera.main;

            // Integer division floors odd sizes: a width of 1921 pixels gives an x of 960.
            UiPosition = new Vector3(Screen.width / 2, Screen.height / 2, 0);
        }

        public Vector3 UiPosition { get; private set; }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            return _uiCamera.WorldToScreenPoint(position);
        }

        public static Vector3 ClampVector(Vector3 value, Vector3 min, Vector3 max)
        {
            // Each axis is clamped independently.
            value.x = Mathf.Clamp(value.x, min.x, max.x);
            value.y = Mathf.Clamp(value.y, min.y, max.y);
            value.z = Mathf.Clamp(value.z, min.z, max.z);
            return value;
        }
    }
}

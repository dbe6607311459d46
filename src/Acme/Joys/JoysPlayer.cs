using System;
using UnityEngine;

namespace Acme.Joys
{
    /// <summary>
    /// The player's controls as values: walking (Straight, Sideways) from the move joystick, looking (Yaw, Pitch)
    /// from the look touchpad, and the look sensitivity the settings choose.
    /// </summary>
    [Serializable]
    public class JoysPlayer
    {
        [SerializeField] private float _sensitivity = 1f;

        [NonSerialized] public readonly JoyAxis Straight = new JoyAxis();
        [NonSerialized] public readonly JoyAxis Sideways = new JoyAxis();
        [NonSerialized] public readonly JoyAxis Yaw = new JoyAxis();
        [NonSerialized] public readonly JoyAxis Pitch = new JoyAxis();

        public float Sensitivity
        {
            get => _sensitivity;
            set => _sensitivity = value;
        }
    }
}

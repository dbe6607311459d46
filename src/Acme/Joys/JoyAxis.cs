namespace Acme.Joys
{
    /// <summary>One axis of a joystick or touchpad: the control on screen writes it, the game reads it.</summary>
    public class JoyAxis
    {
        public float Value { get; set; }
    }
}

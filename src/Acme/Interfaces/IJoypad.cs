namespace Acme.Interfaces
{
    /// <summary>A joystick or touchpad on screen that feeds the player's controls while listened to.</summary>
    public interface IJoypad
    {
        void Unlisten();
    }
}

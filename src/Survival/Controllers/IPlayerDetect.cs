namespace Survival.Controllers
{
    /// <summary>Told by a TriggerPlayerDetect whether the player stands in its trigger.</summary>
    public interface IPlayerDetect
    {
        /// <summary>
        /// DoorController uses it to choose between opening and closing.
        /// </summary>
        void PlayerDetect(bool result);
    }
}

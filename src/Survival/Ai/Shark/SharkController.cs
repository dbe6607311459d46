/*
 * Holds shark movement settings, defaulting to velocity 3 and angular 6, and keeps the instance it
 * was constructed with.
 */
namespace Survival.Ai.Shark
{
    public class SharkController
    {
        public class Settings
        {
            public float Velocity = 3.0f;
            public float Angular = 6.0f;
        }

        private readonly Settings _settings;
        
        public SharkController(Settings settings)
        {
            _settings = settings;
        }
    }
}

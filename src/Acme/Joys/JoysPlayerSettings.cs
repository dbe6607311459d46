using System;

namespace Acme.Joys
{
    /// <summary>The player's controls, as the settings asset holds them (bound as an instance by the settings installer).</summary>
    [Serializable]
    public class JoysPlayerSettings
    {
        public JoysPlayer Joys = new JoysPlayer();
    }
}

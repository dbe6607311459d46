using UnityEngine;

namespace Acme.Gui
{
    /// <summary>The scene's canvas object under which the windows' and panels' views made by UiInterfaceFactory live.</summary>
    public class UIHudInterface : MonoBehaviour
    {
    }
}

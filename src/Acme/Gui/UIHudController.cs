using UnityEngine;

namespace Acme.Gui
{
    /// <summary>The scene's canvas object under which the windows' views made by UiControllerFactory live.</summary>
    public class UIHudController : MonoBehaviour
    {
    }
}

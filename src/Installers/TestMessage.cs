/*
 * Draws the serialized text in red along the top and bottom of the screen on every GUI pass. The
 * band height and font size scale from a 1024-pixel-wide reference: at 2048 pixels wide, the band
 * is 60 pixels tall.
 */
using UnityEngine;

namespace Installers
{
    public partial class TestMessage : MonoBehaviour
    {
        [SerializeField] private string _text;
        private Rect _upRect;
        private Rect _downRect;
        private GUIStyle _style;

        private void Start()
        {
            var scale = Screen.width / 1024f;
            var height = 30 * scale;
            _upRect = new Rect(0, 0, Screen.width, height);
            // The bottom band always starts 30 pixels above the screen edge, while its height
            // scales.
            _downRect = new Rect(0, Screen.height - 30, Screen.width, height);

            _style = new GUIStyle();
            _style.normal.textColor = Color.red;
            _style.fontSize = (int)height;
            DontDestroyOnLoad(this);
        }
        
        private void OnGUI()
        {
            GUI.Label(_upRect, _text, _style);
            GUI.Label(_downRect, _text, _style);
        }
    }
}

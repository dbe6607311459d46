// Stand-in for Unity (Input, KeyCode, Handheld, Gizmos, GUI, GUIStyle): no device, so only the key a test releases, no pointer, no
// vibration (only counted); nothing is drawn.
namespace UnityEngine
{
    public enum KeyCode { None = 0, Escape = 27 }

    public static class Input
    {
        public static Vector3 mousePosition => Vector3.zero;

        /// <summary>The key the player releases: a test or the host sets it for the frames it steps (Escape is the
        /// device's back key); EngineLoop.Reset lets it go.</summary>
        public static KeyCode KeyUp { get; set; }

        public static bool GetKeyUp(KeyCode key) => key != KeyCode.None && key == KeyUp;

        internal static void Reset() => KeyUp = KeyCode.None;
    }

    public static class Handheld
    {
        /// <summary>How many times the device was asked to vibrate.</summary>
        public static int Vibrations { get; private set; }

        public static void Vibrate() => Vibrations++;

        internal static void Reset() => Vibrations = 0;
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawSphere(Vector3 center, float radius) { }

        public static void DrawLine(Vector3 from, Vector3 to) { }
    }

    public class GUIStyleState
    {
        public Color textColor { get; set; }
    }

    public class GUIStyle
    {
        public GUIStyleState normal { get; set; } = new GUIStyleState();
        public int fontSize { get; set; }
    }

    public static class GUI
    {
        public static void Label(Rect position, string text, GUIStyle style) { }
    }
}

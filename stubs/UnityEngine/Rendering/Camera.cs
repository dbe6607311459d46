// Stand-in for Unity (Camera, Screen): a pinhole projection over Screen.width/height; nothing is drawn.
namespace UnityEngine
{
    public static class Screen
    {
        /// <summary>A portrait phone screen; tests may set other sizes.</summary>
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;

        internal static void Reset()
        {
            width = 1080;
            height = 1920;
        }
    }

    public class Camera : Behaviour
    {
        [SerializeField] private float m_FieldOfView = 60f;

        /// <summary>Vertical field of view in degrees.</summary>
        public float fieldOfView
        {
            get => m_FieldOfView;
            set => m_FieldOfView = value;
        }

        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;

        /// <summary>The first enabled, active camera tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                foreach (var c in FindObjectsOfType<Camera>())
                    if (c.enabled && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        private float Tan => Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);

        /// <summary>Pixels from the bottom left; z is the depth in front of the camera.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            var half = pixelHeight * 0.5f;
            var z = Mathf.Abs(local.z) < 1e-6f ? 1e-6f : local.z;
            return new Vector3(pixelWidth * 0.5f + local.x / (z * Tan) * half, half + local.y / (z * Tan) * half, local.z);
        }

        /// <summary>A ray from the camera through the pixel.</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            var half = pixelHeight * 0.5f;
            var local = new Vector3((position.x - pixelWidth * 0.5f) / half * Tan, (position.y - half) / half * Tan, 1f);
            return new Ray(transform.position, transform.rotation * local);
        }
    }
}

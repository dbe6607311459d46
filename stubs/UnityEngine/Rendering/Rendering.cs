// Stand-in for Unity (Light, RenderSettings, Renderer, MeshRenderer, LineRenderer, MeshFilter, Mesh, Material,
// Shader, Sprite): they keep their values and draw nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Light : Behaviour
    {
        [SerializeField] private float m_Intensity = 1f;
        [SerializeField] private Color m_Color = Color.white;

        public float intensity
        {
            get => m_Intensity;
            set => m_Intensity = value;
        }

        public Color color
        {
            get => m_Color;
            set => m_Color = value;
        }
    }

    public static class RenderSettings
    {
        public static Color fogColor { get; set; } = Color.gray;
        public static Color ambientSkyColor { get; set; } = Color.gray;
        public static Material skybox { get; set; } = new Material();
    }

    public class Material : Object
    {
        private readonly Dictionary<string, object> _properties = new Dictionary<string, object>();

        /// <summary>
        /// Unlike Unity, where color reads and writes the _Color property, this color is kept apart
        /// from SetColor's values.
        /// </summary>
        public Color color { get; set; } = Color.white;
        public Shader shader { get; set; }

        public void SetFloat(string name, float value) => _properties[name] = value;
        public float GetFloat(string name) => _properties.TryGetValue(name, out var v) && v is float f ? f : 0f;

        public void SetColor(string name, Color value) => _properties[name] = value;

        public void SetTextureOffset(string name, Vector2 value) => _properties[name + "_ST"] = value;
    }

    public class Renderer : Component
    {
        private Material[] _materials = { new Material() };

        public bool enabled { get; set; } = true;

        public Material material
        {
            // Unlike Unity, whose getter makes the renderer its own copy named with " (Instance)"
            // added, this returns the stored material.
            get => _materials.Length > 0 ? _materials[0] : null;
            set => _materials = new[] { value };
        }

        public Material[] materials
        {
            get => (Material[])_materials.Clone();
            set => _materials = (Material[])value.Clone();
        }

        public Material[] sharedMaterials => (Material[])_materials.Clone();
    }

    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        // A new LineRenderer has two positions, as in Unity.
        private Vector3[] _positions = { Vector3.zero, new Vector3(0f, 0f, 1f) };

        public int positionCount
        {
            get => _positions.Length;
            set => System.Array.Resize(ref _positions, value);
        }

        public void SetPosition(int index, Vector3 position) => _positions[index] = position;
        public Vector3 GetPosition(int index) => _positions[index];
    }

    public class Shader : Object { }

    public class Mesh : Object { }

    public class MeshFilter : Component
    {
        public Mesh mesh { get; set; } = new Mesh();
    }

    public class Sprite : Object { }
}

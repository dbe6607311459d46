/*
 * Switches a fixed set of material assets between an outline shader and a default shader. The
 * materials themselves are changed, so every renderer that shares them picks up the new look.
 */
using UnityEngine;

namespace Setting.ScriptableObject
{
    [CreateAssetMenu(menuName = "Settings", fileName = "Graphics")]
    public partial class GraphicsSetting : UnityEngine.ScriptableObject
    {
        [SerializeField] private Material _mainMaterial;
        [SerializeField] private Material _armsMaterial;
        [SerializeField] private Material _plot;
        [SerializeField] private Material[] _sandbankMaterials;
        [SerializeField] private Shader _cell;
        [SerializeField] private Shader _default;

        public void SetGraphics(bool cellShader)
        {
            if (cellShader)
            {
                // The main and sandbank materials get a 0.3 black outline, while the arms and plot
                // materials get 0.1.
                _mainMaterial.shader = _cell;
                _mainMaterial.SetColor("_OutlineColor", Color.black);
                _mainMaterial.SetFloat("_Outline", .3f);

                _armsMaterial.shader = _cell;
                _armsMaterial.SetColor("_OutlineColor", Color.black);
                _armsMaterial.SetFloat("_Outline", .1f);

                _plot.shader = _cell;
                _plot.SetColor("_OutlineColor", Color.black);
                _plot.SetFloat("_Outline", .1f);

                // Every sandbank material gets the same settings as the main material.
                for (int i = 0; i < _sandbankMaterials.Length; i++)
                {
                    _sandbankMaterials[i].shader = _cell;
                    _sandbankMaterials[i].SetColor("_OutlineColor", Color.black);
                    _sandbankMaterials[i].SetFloat("_Outline", .3f);
                }
            }
            else
            {
                // Only the shader is swapped back; the outline values set on the cell path are
                // left on the materials.
                _mainMaterial.shader = _default;
                _armsMaterial.shader = _default;
                _plot.shader = _default;
                for (int i = 0; i < _sandbankMaterials.Length; i++)
                {
                    _sandbankMaterials[i].shader = _default;
                }
            }
        }
    }
}

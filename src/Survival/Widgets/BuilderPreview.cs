/*
 * Shows a placement preview for a construction. Right and Wrong fetch the construction's preview
 * object from the injected factory and show it at a given pose, tinted with the right or the wrong
 * material. The preview object is reparented under this transform and cached, so repeated calls
 * for the same construction only repaint and move it. A gizmo sphere marks a debug point that is
 * set separately.
 */
using Construct.Model;
using UnityEngine;
using Zenject;

namespace Survival.Widgets
{
    public partial class BuilderPreview : MonoBehaviour
    {
        [SerializeField] private Material _right;
        [SerializeField] private Material _wrong;

        [Inject] private BuilderPreviewFactory _factory;

        /// <summary>
        /// Cached in Start, so Show must not run before Start.
        /// </summary>
        private Transform _transform;
        private bool _isActive;
        private GameObject _mesh;
        private MeshRenderer[] _renderer;
        private Vector3 _posForGizmo;

        private void Start()
        {
            _transform = GetComponent<Transform>();
        }

        public void Hide()
        {
            if(_isActive == false)
            {
                return;
            }

            gameObject.SetActive(false);
            _isActive = false;
        }

        public void Right(Construction construction, Vector3 position, Quaternion rotation)
        {
            Show(_right, _factory.Get(construction), position, rotation);
        }

        public void Wrong(Construction construction, Vector3 position, Quaternion rotation)
        {
            Show(_wrong, _factory.Get(construction), position, rotation);
        }

        void Show(Material material, GameObject prefab, Vector3 position, Quaternion rotation)
        {
            if(_isActive == false)
            {
                gameObject.SetActive(true);
                _isActive = true;
            }

            // A different prefab swaps in. The old one is deactivated first, so the renderer
            // search below no longer finds it.
            if(_mesh != prefab)
            {
                if(_mesh != null)
                {
                    _mesh.SetActive(false);
                }
                _mesh = prefab;
                _mesh.SetActive(true);
                _mesh.transform.SetParent(_transform, false);
                _mesh.transform.localPosition = Vector3.zero;
                _mesh.transform.rotation = Quaternion.identity;

                _renderer = GetComponentsInChildren<MeshRenderer>();
            }

            foreach(var r in _renderer)
            {
                // Each renderer keeps its slot count but every slot gets the same material; e.g. a
                // renderer with 3 slots gets 3 copies.
                var materials = new Material[r.sharedMaterials.Length];
                for(var i = 0; i < materials.Length; i++)
                {
                    materials[i] = material;
                }

                // Assigning materials gives the renderer its own instances instead of changing the
                // shared assets.
                r.materials = materials;
            }

            _transform.SetPositionAndRotation(position, rotation);
        }

        public void SetPositionForGizmo(Vector3 pos)
        {
            _posForGizmo = pos;
        }

        void OnDrawGizmos()
        {
            Gizmos.color = Color.yellow;
            Gizmos.DrawSphere(_posForGizmo, 0.25f);
        }
    }
}

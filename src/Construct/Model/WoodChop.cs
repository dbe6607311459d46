using UnityEngine;

namespace Construct.Model
{
    /// <summary>The wood chips that fly where a construction is torn down (only where constructions are shown).</summary>
    public class WoodChop : MonoBehaviour
    {
        [SerializeField] private GameObject _chips;

        private bool _show;

        public void ShowConstructions(bool show)
        {
            _show = show;
        }

        public void Show(Vector3 position)
        {
            if (!_show)
            {
                return;
            }

            transform.position = position;
            _chips.SetActive(false);
            _chips.SetActive(true);
        }
    }
}

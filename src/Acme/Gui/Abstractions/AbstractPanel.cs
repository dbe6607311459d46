using UnityEngine;

namespace Acme.Gui.Abstractions
{
    /// <summary>
    /// The view of a panel: Attach moves it into a window's view and shows it; Detach hides it and puts it back
    /// where it was before it was first attached.
    /// </summary>
    public abstract class AbstractPanel : MonoBehaviour
    {
        private Transform _homeParent;
        private bool _isAttached;

        public void Attach(Transform parent)
        {
            if (!_isAttached) _homeParent = transform.parent;
            _isAttached = true;
            transform.SetParent(parent, false);
            gameObject.SetActive(true);
        }

        public void Detach()
        {
            gameObject.SetActive(false);
            if (!_isAttached) return;
            _isAttached = false;
            transform.SetParent(_homeParent, false);
        }

        public virtual void Unlisten()
        {
        }
    }
}

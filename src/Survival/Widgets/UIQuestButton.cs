/*
 * Quest icon button whose Close and Marked animator flags are saved on every change and replayed
 * when the object becomes visible again. Show fills in the uid, name and icon, opens the button
 * and, one frame later, opens the quest description. Highlight and Shade toggle the mark, and a
 * press clears it.
 */
using System.Collections;
using Acme.Helpers;
using Survival.Widgets.UI.Button;
using InteractableDescription.Views;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Survival.Widgets
{
    public partial class UIQuestButton : UISimpleButton, IPointerDownHandler
    {
        [SerializeField] private QuestObjectDescription _description;
        [SerializeField] private Image _iconSprite;
        [SerializeField] private Animator _animator;

        private bool _highlight;
        private bool _close;
        private bool _marked;
        private bool _saved;
        private bool _visible;
        private int _nameHash;
        private float _normTime;

        public string Uid { get; private set; }

        public void Show(string uid, Sprite icon)
        {
            Uid = uid;
            _description.SetName(Uid);
            _iconSprite.sprite = icon;
            Active();
            StartCoroutine(ShowDescription());
        }

        private IEnumerator ShowDescription()
        {
            // Waits one frame after activation before opening the description, which is sent a
            // pointer press with no event data.
            yield return null;

            _description.OnPointerDown(null);
        }

        public void Hide()
        {
            Deactivate();
        }

        private void Active()
        {
            GameObjectHelpers.Activate(gameObject);
            SetClosed(false);
        }

        private void Deactivate()
        {
            GameObjectHelpers.Deactivate(gameObject);
            SetClosed(true);
        }

        public void Highlight()
        {
            SetMarked(true);
            _highlight = true;
        }

        public void Shade()
        {
            _highlight = false;
            SetMarked(false);
        }

        private void SetClosed(bool closed)
        {
            _animator.SetBool("Close", closed);
            _close = closed;
            SaveState();
        }

        private void SetMarked(bool marked)
        {
            _animator.SetBool("Marked", marked);
            _marked = marked;
            SaveState();
        }

        private void Update()
        {
            // Passes only on the first frame after enabling or after a state change; it then
            // reapplies both flags and restarts the saved animator state at the saved normalized
            // time.
            if (_visible && !_saved) { return; }

            _animator.SetBool("Close", _close);
            _animator.SetBool("Marked", _marked);
            _animator.Play(_nameHash, 0, _normTime);
            _saved = false;
            _visible = true;
        }

        private void OnDisable()
        {
            // Clearing this flag makes the next Update restore the saved state after the object is
            // enabled again.
            _visible = false;
        }

        private void SaveState()
        {
            _saved = true;
            // Records layer 0's current state and its progress so Update can resume from them.
            var stateInfo = _animator.GetCurrentAnimatorStateInfo(0);
            _nameHash = stateInfo.shortNameHash;
            _normTime = stateInfo.normalizedTime;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            SetMarked(false);
        }
    }
}

/*
 * Belt slot element that forwards clicks as (Path, ComponentUid) and reports its uid to a separate
 * select callback whenever it is marked selected. The two Listen overloads keep one press callback
 * and one select callback, and each call replaces the previous one.
 */
using System;
using InteractableInterface.Interfaces;
using UnityEngine;
using UnityEngine.EventSystems;

namespace InteractableInterface.StandartView {
    public partial class InteractableComponentBelt : MonoBehaviour, IInteractableComponent, IPointerClickHandler {
        [SerializeField] private string _uid;
        [SerializeField] private bool _isCustomizedHighlited;

        private bool _isSelect;
        private Action<string> _onSelect;
        private Action<string, string> _onPress;

        public string ComponentUid => _uid;
        public string Path { get; set; }
        public bool   IsCustomizedSelect => _isCustomizedHighlited;

        public bool IsSelected {
            get => _isSelect;
            set {
                _isSelect = value;

                // Only setting true notifies. Clearing the selection is silent, and setting true
                // twice notifies twice.
                if (!_isSelect)
                    return;

                _onSelect?.Invoke(ComponentUid);
            }
        }

        public void Listen(Action<string, string> onPress) {
            _onPress = onPress;
        }

        public void Unlisten() {
            _onPress = null;
        }

        public void Select() {
        }

        public void Deselect() {
        }

        public void SetComponentUid(string uid) {
            _uid = uid;
        }

        /// <summary>
        /// Chosen over the other Listen overload because its callback takes one string instead of
        /// two.
        /// </summary>
        public void Listen( Action<string> onSelect ) {
            _onSelect = onSelect;
        }

        public void OnPointerClick( PointerEventData eventData ) {
            if (_onPress != null)
                _onPress.Invoke(Path, ComponentUid);
        }
    }
}

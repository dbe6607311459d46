/*
 * Clickable interface element identified by a uid and a path. It forwards pointer clicks to a
 * single registered callback as (Path, ComponentUid). Select and Deselect do nothing here, and
 * UpdateTree raises the tree update signal when the element has moved under a new parent.
 */
using System;
using InteractableInterface.Interfaces;
using UnityEngine;
using UnityEngine.EventSystems;
using InteractableInterface.Signals;
using Zenject;

namespace InteractableInterface.StandartView {
    public partial class InteractableComponent : MonoBehaviour, IInteractableComponent, IPointerClickHandler {
        [SerializeField] private string _uid;
        [SerializeField] private bool _isCustomizedHighlited;

        [Inject] private UpdateInterfaceTree _updateTree;

        private Action<string, string> _onPress;
        private Transform _parent;

        public string ComponentUid => _uid;
        public string Path { get; set; }
        public bool   IsCustomizedSelect => _isCustomizedHighlited;
        public bool   IsSelected { get; set; }
        
        
        

        /// <summary>
        /// Replaces any earlier callback, so only one listener is kept.
        /// </summary>
        public void Listen(Action<string, string> onPress) {
            _onPress = onPress;
        }

        public void Unlisten() {
            _onPress = null;
        }

        public void Select()
        {
        }

        public void Deselect() {
        }

        public void SetComponentUid(string uid) {
            _uid = uid;
        }

        public void UpdateTree() {
            // Remembers the last parent seen. Because _parent starts null, a first call on an
            // object with no parent fires nothing.
            if (_parent == transform.parent)
                return;
            _parent = transform.parent;
            _updateTree.Fire();
        }

        public void OnPointerClick( PointerEventData eventData ) {
            if (_onPress != null)
                _onPress.Invoke(Path, ComponentUid);
        }
    }
}

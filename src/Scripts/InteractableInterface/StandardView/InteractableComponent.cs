using System;
using InteractableInterface.Interfaces;
using UnityEngine;
using UnityEngine.EventSystems;

namespace InteractableInterface.StandartView {
    public partial class InteractableComponent : MonoBehaviour, IInteractableComponent, IPointerClickHandler {

        public string ComponentUid => _uid;
        public string Path { get; set; }
        public bool   IsCustomizedSelect => _isCustomizedHighlited;
        public bool   IsSelected { get; set; }
        
        
        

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

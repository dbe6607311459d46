/*
 * Map marker element that highlights by forcing its marker visible and setting the animator's
 * Pulse flag, and forwards clicks as (Path, marker support uid). SetComponentUid(Marker) must run
 * before ComponentUid is read; the string overload does nothing. OnEnable restores the highlight
 * once Start has run.
 */
using System;
using InteractableInterface.Interfaces;
using Markers.Models;
using UnityEngine;
using UnityEngine.EventSystems;

namespace InteractableInterface.StandartView {
    public partial class InteractableComponentMarker : MonoBehaviour, IInteractableComponent, IPointerClickHandler {
        private static readonly int _highlight = Animator.StringToHash("Pulse");

        [SerializeField] private Animator _animator;

        private Marker _marker;
        private Action<string, string> _onPress;
        /// <summary>
        /// Set in Start. The first OnEnable comes before Start, so it is skipped.
        /// </summary>
        private bool _isStarted;
        private bool _isPulse;

        public bool IsAlwaysSelect { get; set; }
        
        public string ComponentUid => _marker.SupportUid;
        public string Path { get; set; }
        public bool   IsCustomizedSelect => true;
        
        public bool   IsSelected { get; set; }

        private void Start() {
            _isStarted = true;
        }

        public void Listen(Action<string, string> onPress) {
            _onPress = onPress;
        }

        public void Unlisten() {
            _onPress = null;
        }

        public void Select()
        {
            _marker.IsAlwaysVisible = true;
            _animator.SetBool(_highlight, true);
            _isPulse = true;
        }

        public void Deselect() {
            if (_marker == null || _animator == null) {
                return;
            }
            
            // A marker flagged as always selected keeps its highlight, and _isPulse stays true.
            if (IsAlwaysSelect)
                return;

            _marker.IsAlwaysVisible = false;
            _animator.SetBool(_highlight, false);
            _isPulse = false;
        }

        public void SetComponentUid(string uid) {

        }

        public void SetComponentUid(Marker marker) {
            _marker = marker;
        }

        public void OnPointerClick( PointerEventData eventData ) {
            if (_onPress != null)
                _onPress.Invoke(Path, ComponentUid);
        }

        private void OnEnable() {
            if (!_isStarted)
                return;

            if (IsSelected)
                Select();
            else
                Deselect();

            // True here only when Deselect returned early, either for an always-selected marker or
            // when the marker or animator is missing. In that case the Pulse flag is set again
            // after re-enabling.
            if (_isPulse)
                _animator.SetBool(_highlight, true);
        }
    }
}

/*
 * Window marker that calls its single registered callback whenever it is enabled or disabled, so
 * the listener can read the new IsActive state.
 */
using System;
using InteractableInterface.Interfaces;
using UnityEngine;

namespace InteractableInterface.StandartView {
    public partial class InteractableWindow : MonoBehaviour, IInteractableWindow {
        [SerializeField] private string _uid;

        private Action _updateState;

        public string WindowUid => _uid;
        /// <summary>
        /// Uses activeInHierarchy, so a window under an inactive parent counts as inactive.
        /// </summary>
        public bool   IsActive  => gameObject.activeInHierarchy;

        public void SetWindowUid(string uid) {
            _uid = uid;
        }

        public void Listen(Action onUpdate) {
            _updateState = onUpdate;
        }

        public void Unlisten() {
            _updateState = null;
        }

        private void OnEnable() {
            if (_updateState != null)
                _updateState.Invoke();
        }

        private void OnDisable() {
            if (_updateState != null)
                _updateState.Invoke();
        }
    }
}

/*
 * Inventory element that guides the user by animating the shared, injected inventory selector from
 * this element toward a target. Set supplies the uid and the target, OnStart snapshots the uid and
 * path, and OnClick reports those snapshots to the press callback.
 */
using System;
using DG.Tweening;
using InteractableInterface.Interfaces;
using UnityEngine;
using Zenject;

namespace InteractableInterface.StandartView {
    public partial class InteractableComponentInventory : MonoBehaviour, IInteractableComponent {
        [Inject] private InteractableSelecterInventory _selecterInventory;

        private Action<string, string> _onPress;
        private Transform _target;
        private string _uid;
        private string _path;

        public string ComponentUid { get; private set; }
        public string Path { get; set; }
        public bool   IsCustomizedSelect => true;
        public bool   IsSelected { get; set; }

        public void Listen(Action<string, string> onPress) {
            _onPress = onPress;
        }

        public void Unlisten() {
            _onPress = null;
        }

        public void Select()
        {
            _selecterInventory.gameObject.SetActive(true);
            _selecterInventory.transform.DOKill();
            _selecterInventory.transform.position = transform.position;
            // OnComplete calls Select again, so the selector jumps back here and repeats the
            // two-second move until Deselect kills the tween. DOKill above stops a running move
            // from stacking with the new one.
            _selecterInventory.transform.DOMove(_target.position, 2f).SetEase(Ease.InOutCubic).OnComplete(Select);
        }

        public void Deselect()
        {
            Debug.Log("[InteractableSelecteInventory] Deselect");
            _selecterInventory.transform.DOKill();
            _selecterInventory.gameObject.SetActive(false);
        }

        /// <summary>
        /// Ignored here; the uid comes only from Set.
        /// </summary>
        public void SetComponentUid(string uid) { }

        public void Set(string uid, Transform target) {
            ComponentUid = uid;
            _target = target;
        }

        internal void OnStart() {
            // OnClick uses these copies, so OnStart must run after Set and after Path is assigned.
            // Later changes are not seen until OnStart runs again.
            _uid  = ComponentUid;
            _path = Path;
        }

        /// <summary>
        /// Создал метод OnClick, иначе не регистрировались клики по иконке Buff в инвентаре.
        /// </summary>
        public void OnClick() {
            if (_onPress != null)
                _onPress.Invoke(_path, _uid);
        }
    }
}

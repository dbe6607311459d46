/*
 * Station input slot that points the user from a matching item cell to this slot. Select finds the
 * cell through the interactable manager and animates the shared selector from the cell to here. An
 * item dropped onto this object counts as a click, reported as (Path, ComponentUid).
 */
using System;
using DG.Tweening;
using InteractableInterface.Interfaces;
using Zenject;
using UnityEngine;

namespace InteractableInterface.StandartView {
    public partial class InteractableComponentStationInput : MonoBehaviour, IInteractableComponent {
        [Inject] private InteractableManager _interactableManager;
        [Inject] private InteractableSelecterInventory _selecter;

        private Action<string, string> _onPress;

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
            // Finds the source cell by the uid with every "Input" removed, so "WoodInput" becomes
            // "Wood". If no cell is found, nothing is shown.
            var oldTransform = _interactableManager.GetComponentTransform(Path, ComponentUid.Replace("Input", string.Empty));
            if (oldTransform == null)
                return;

            var cell = oldTransform.GetComponent<Survival.Widgets.UIDragItemCell>();
            // The end-drag handler calls OnClick only when the drop target is this slot, and
            // unsubscribes after the first drag end either way.
            cell.ListenEndDrag(null, o => {
                if (gameObject == o)
                    OnClick();
                cell.UnlistenEndDrag();
            });
            _selecter.gameObject.SetActive(true);
            _selecter.transform.DOKill();
            _selecter.transform.position = oldTransform.position;
            // Select runs again on completion, so the move repeats every two seconds and
            // re-registers the drag handler each time until Deselect.
            _selecter.transform.DOMove(transform.position, 2f).SetEase(Ease.InOutCubic).OnComplete(Select);
        }

        public void Deselect()
        {
            Debug.Log("[InteractableComponentStationInput] Deselect");
            _selecter.transform.DOKill();
            _selecter.gameObject.SetActive(false);
        }

        public void SetComponentUid(string uid) {
            ComponentUid = uid;
        }

        public void OnClick() {
            if (_onPress != null)
                _onPress.Invoke(Path, ComponentUid);
        }
    }
}

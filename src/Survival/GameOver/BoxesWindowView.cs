/*
 * Drives the game-over boxes window. SetButtons builds one open button per box from the `_button`
 * template under `_group`, shows only the first, and wires each button to the click callback with
 * its index. The last slot of `_buttons` stays as serialized, and Listen turns it into a close
 * button. RefreshButton then steps from one button to the next, setting the new cost and sliding
 * the arrow right. Animator parameters switch visual states, and Hide waits for the end animation
 * before deactivating and calling back.
 */
using System;
using System.Collections.Generic;
using Acme.Gui.Abstractions;
using Acme.Helpers;
using DG.Tweening;
using Survival.Widgets.UI.Button;
using UnityEngine;
using UnityEngine.UI;

namespace Survival.GameOver
{
    public partial class BoxesWindowView : AbstractWindowPrefab
    {
        [SerializeField] 
        private Animator _animator;

        [SerializeField] 
        private Text _dublonPlayer;
        
        [SerializeField] 
        private Image _arrow;

        [SerializeField]
        private GameObject _noInternet;

        [SerializeField]
        private OpenButtonForBox[] _buttons;

        [SerializeField]
        private OpenButtonForBox _button;

        [SerializeField]
        private GameObject _group;

        [SerializeField]
        private Transform _container;

        [SerializeField]
        private UISimpleButton _close;

        [SerializeField]
        private UISimpleButton _skip;

        private Action<int> _onClick;

        public void Listen(Action onClose)
        {
            _noInternet.Deactivate();
            // SetButtons replaces every slot except the last, so this slot keeps the serialized
            // button and closes the window instead of opening a box.
            _buttons[_buttons.Length - 1].Listen(onClose);
            _close.Listen(onClose);
            _skip.Listen(onClose);
        }
        
        public override void Unlisten()
        {
            foreach (var button in _buttons) 
                button.Unlisten();
            
            _close.Unlisten();
        }
        
        public override void Hide(Action onComplete)
        {
            _animator.SetTrigger("End");
            // Deactivation and onComplete run 1.25 s after the End trigger, so the caller is
            // notified only after that delay.
            DOVirtual.DelayedCall(1.25f, ()=>
            {
                gameObject.SetActive(false);
                onComplete.Invoke();
            });
        }
        
        public BoxView Create(BoxView prefab)
        {
            // Each box is placed inside its own empty RectTransform wrapper. The wrapper is
            // parented to `_container` with worldPositionStays false, so the container's layout
            // positions the wrapper and the box instance sits inside it.
            var rect = new GameObject().AddComponent<RectTransform>();
            rect.SetParent(_container, false);
            return Instantiate(prefab, rect);
        }
        
        public void AddButton()
        {
            _animator.SetBool("Button", true);
        }
        
        private void OnClick()
        {
            _onClick.Invoke(0);
        }
        
        public void HasInternet()
        {
            _animator.SetBool("Internet", true);
        }
        
        public void NoInternet()
        {
            _animator.SetBool("Internet", false);
        }
        
        public void SetDublonsVisible()
        {
            _dublonPlayer.GetComponentInParent<Animator>().enabled = false;
            _dublonPlayer.GetComponentInParent<CanvasGroup>().alpha = 1;
        }
        
        public void SetPlayerDublon(int count)
        {
            _dublonPlayer.text = count.ToString();
        }

        public void RefreshButton(int index, int count)
        {
            // Returns quietly when the array or either slot is null; index + 1 must still lie
            // inside the array. Example: index 0 with count 150 hides button 0, shows button 1
            // priced at 150, and moves the arrow from x to x + 210.
            if (_buttons == null || _buttons[index] == null || _buttons[index + 1] == null)
                return;
            
            _buttons[index].gameObject.SetActive(false);
            
            _buttons[index + 1].gameObject.SetActive(true);
            
            _buttons[index + 1].SetCost(count);
            
            if (_arrow != null)
            {
                _arrow.rectTransform.anchoredPosition += new Vector2(210, 0);
            }
        }

        public void CreateDublonButton(int index, int amount)
        {
            if (_buttons == null || _buttons[index] == null)
                return;
            
            // Reuses an existing slot, switching its kind to Dublon and showing the given amount
            // as its cost.
            _buttons[index].SetKind(BoxesWindowManager.BoxKind.Dublon);
            
            _buttons[index].SetCost(amount);
        }
        
        public void ShakeButton(int index)
        {
            // Shakes the button for 1 s with strength 5 and vibrato 10.
            _buttons[index].transform.DOShakePosition(1f, 5, 10);
        }
        
        public void SetButtons(List<BoxView> boxes, Action<int> onClick)
        {
            // The array must hold one slot more than there are boxes, for example 3 boxes need 4
            // slots. On a mismatch an error is logged and no buttons are built or wired.
            if (boxes.Count != _buttons.Length - 1)
            {
                Debug.LogError("кол-во коробок и кол-во кнопок не совпадают!!!");
                return;
            }

            for (var i = 0; i < boxes.Count; i++)
            {
                Debug.Log(boxes[i].Kind);
                // Slot i is overwritten with a fresh copy of the template parented to `_group`.
                // Only the first copy starts active, and RefreshButton reveals the rest one at a
                // time.
                _buttons[i] = Instantiate(_button, _group.transform, false);
                _buttons[i].gameObject.SetActive(i == 0);
                _buttons[i].SetKind(boxes[i].Kind);
            }
            
            _onClick = onClick;

            // Stops before the last slot, because Listen wires that one to the close action; the
            // index passed here is the box index.
            for (var i = 0; i < _buttons.Length - 1; i++)
            {
                _buttons[i].Listen(onClick, i);
            }
        }
        
        public void HideArrow()
        {
            _arrow.gameObject.SetActive(false);
        }
    }
}

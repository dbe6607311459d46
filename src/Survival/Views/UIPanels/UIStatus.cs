/*
 * Drives one status indicator through triggers on its Animator and tracks whether it should be
 * shown. Show activates the object and plays Show. Hide plays Hide but leaves the object active
 * until OnAnimationDone deactivates it. OnEnable fires the state trigger that matches the tracked
 * visibility.
 */
using InteractableDescription.Views;
using Survival.Models;
using UnityEngine;
using UnityEngine.UI;

namespace Survival.Views.UIPanels
{
    public partial class UIStatus : MonoBehaviour
    {
        [SerializeField] private string _uid;
        [SerializeField] private Animator _animator;
        [SerializeField] private Text _text;
        [SerializeField] private Image _image;
        private bool _isVisible;

        public string Uid => _uid;

        private void Awake()
        {
            var descriptionView = GetComponent<ObjectDescription>();
            // The description name is built from the uid; e.g. uid "X" gives "Status.X".
            descriptionView.SetName($"Status.{Uid}");
        }

        private void OnEnable()
        {
            // The SetShow or SetHide trigger follows _isVisible, so each time the view is enabled
            // it matches the last Show or Hide call.
            _animator.SetTrigger(_isVisible ? "SetShow" : "SetHide");
        }

        public void Show()
        {
            if(_isVisible)
            {
                return;
            }

            gameObject.SetActive(true);
            _isVisible = true;
            _animator.SetTrigger("Show");
        }

        public void Hide()
        {
            if(_isVisible == false)
            {
                return;
            }

            _isVisible = false;
            _animator.SetTrigger("Hide");
        }

        public void OnAnimationDone()
        {
            gameObject.SetActive(false);
        }

        public void SetValue(int value, Color color)
        {
            _text.text = value.ToString();
            _text.color = color;
            // The text and the icon share the given color.
            _image.color = color;
        }
    }
}

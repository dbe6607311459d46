/*
 * Plays a shading animation around the start of a swim and drives two timed steps from Update.
 * After _timeToCreateBoat seconds it runs the callback passed in, and after _timeToEnd seconds it
 * hides itself and shows the swim window. A deadline of 0 means nothing is pending.
 */
using System;
using Acme.Gui;
using LoadLevelManager;
using UnityEngine;

namespace DefaultNamespace.Survival.Islands.View
{
    public partial class Shading : MonoBehaviour
    {
        [Zenject.Inject] private DefaultNamespace.Survival.Islands.View.Windows.View.SwimIslandWindow _swimWindow;

        [SerializeField] private float _timeToCreateBoat = 1f;
        [SerializeField] private float _timeToEnd = 2f;

        private Animator _animator;
        private Action _action;
        private float _isStart;
        private float _isEnd;

        private void Start()
        {
            _animator = GetComponent<Animator>();
            // Moves this object under the HUD controller so the shading draws with the HUD.
            transform.parent = FindObjectOfType<UIHudController>().transform;
        }

        public void ShowShading(Action action)
        {
            _action = action;
            // Both deadlines are set from the same call time: with defaults, a call at t=10 runs
            // the callback after t=11 and hides at t=12.
            _isStart = Time.time + _timeToCreateBoat;
            _isEnd = Time.time + _timeToEnd;
            // ShowShading may be called before Unity has run Start, so Start is called here to
            // fetch the animator and reparent first.
            if (_animator == null)
            {
                Start();
            }

            _animator.SetTrigger("Action");
        }

        private void Update()
        {
            if (_isStart != 0 && _isStart < Time.time)
            {
                // Reset to 0 before acting so each deadline fires only once.
                _isStart = 0;
                EndAction();
            }

            if (_isEnd != 0 && _isEnd < Time.time)
            {
                _isEnd = 0;
                gameObject.SetActive(false);
                _swimWindow.gameObject.SetActive(true);
            }
        }

        private void EndAction()
        {
            Debug.Log("EndAnim");
            _action?.Invoke();
        }
    }
}

using System;
using System.Collections;
using System.Collections.Generic;
using Acme.Gui.Interfaces;
using UnityEngine;

namespace Acme.Gui.Abstractions
{
    /// <summary>
    /// The view of a window: Show activates it and lets its manager listen, Hide deactivates it.
    /// ListenClose makes the device's back key close the window that listened to it last.
    /// </summary>
    public abstract class AbstractWindowPrefab : MonoBehaviour, IWindowPrefab
    {
        // Windows whose back key is listened to, the last one on top.
        private static readonly List<AbstractWindowPrefab> Closable = new List<AbstractWindowPrefab>();

        private Action _closeByBackKey;

        public virtual void Show(Action listen)
        {
            gameObject.SetActive(true);
            listen();
        }

        public virtual void Hide(Action onComplete)
        {
            gameObject.SetActive(false);
            onComplete();
        }

        public abstract void Unlisten();

        protected void ListenClose(Action onClose)
        {
            _closeByBackKey = onClose;
            Closable.Remove(this);
            Closable.Add(this);
        }

        private void Update()
        {
            if (_closeByBackKey != null && Closable[Closable.Count - 1] == this && Input.GetKeyUp(KeyCode.Escape))
                StartCoroutine(CloseAtEndOfFrame());
        }

        // The press is this window's alone: what reads the back key later in the frame still sees it open.
        private IEnumerator CloseAtEndOfFrame()
        {
            yield return new WaitForEndOfFrame();
            _closeByBackKey();
        }

        private void OnDisable()
        {
            _closeByBackKey = null;
            Closable.Remove(this);
        }
    }
}

/*
 * Displays queued amount strings one per frame on a fixed pool of Text objects, using any pool
 * entry whose object is inactive. Show queues an amount and starts a coroutine if none is running.
 * The coroutine waits while every entry is busy and clears its handle once the queue is empty.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Survival.Views.UIPanels
{
    public partial class UIExpiriencePanel : MonoBehaviour
    {
        [SerializeField] private List<Text> _objects;
        private readonly List<string> _list = new List<string>();
        private Coroutine _routine;

        public void Show(string amount)
        {
            // Amounts that arrive while the panel is inactive are dropped, since a coroutine
            // cannot start on an inactive object.
            if(gameObject.activeInHierarchy == false)
            {
                return;
            }

            _list.Add(amount);

            if(_routine != null)
            {
                return;
            }

             _routine = StartCoroutine(ShowElement());
        }

        private IEnumerator ShowElement()
        {
            while(_list.Count > 0)
            {
                var free = _objects.Find(f => f.gameObject.activeSelf == false);
                if(free == null)
                {
                    yield return null;
                    continue;
                }

                var amount = _list[0];
                _list.RemoveAt(0);

                free.gameObject.SetActive(true);
                free.text = amount;

                // The coroutine places one entry per frame, so three queued amounts take at least
                // three frames.
                yield return null;
            }

            _routine = null;
        }

        public void Listen()
        {
            if(_list.Count == 0 || _routine != null)
            {
                return;
            }

            _routine = StartCoroutine(ShowElement());
        }

        public void Unlisten()
        {
            if(_routine != null)
            {
                StopCoroutine(_routine);
                _routine = null;
            }

            // Pending amounts stay queued, so a later Listen resumes them.
            foreach(var obj in _objects)
            {
                obj.gameObject.SetActive(false);
            }
        }
    }
}

/*
 * Queues short notices (icon, message, count) and plays them as animated elements placed on a
 * fixed set of slot transforms. Show merges notices that share an icon into one pending entry and
 * restarts a coroutine that drains the queue whenever a slot is free. Each spawned element starts
 * at its slot, takes the panel's own position as its second point, and calls back OnHide, which
 * shifts elements from later slots into emptied earlier ones.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Acme.Gui.Abstractions;
using Survival.Components;
using UnityEngine;

namespace Survival.Views
{
    public partial class UIConsoleView : AbstractPanel
    {
        [SerializeField] private Transform[] _points;
        [SerializeField] private UIConsoleElementComponent _element;

        private Coroutine _routine;
        /// <summary>
        /// Pending notices not yet spawned, oldest first; the coroutine always takes index 0.
        /// </summary>
        private List<Element> _list = new List<Element>();
        /// <summary>
        /// Slots built from _points in Awake; each Index equals its position in this list, which
        /// OnHide relies on to reach the next slot.
        /// </summary>
        private List<Point> _pointsList = new List<Point>();
        private string _lable;

        public void SetLable(string lable)
        {
            _lable = lable;
        }

        void Awake()
        {
            var index = 0;
            foreach (var point in _points)
            {
                _pointsList.Add(new Point()
                {
                    Index = index,
                    transform = point
                });
                index++;
            }
        }

        public void Show(string icon, string message, int count)
        {
            // Notices sent while the panel is inactive in the hierarchy are dropped, not queued;
            // StartCoroutine also needs an active object.
            if(!gameObject.activeInHierarchy) return;
            // Example: Show("a", m, 2) then Show("a", m, 3) before the first is spawned leaves one
            // pending entry with Count 5. The merge keeps at most one entry per icon, which
            // SingleOrDefault requires.
            var item = _list.SingleOrDefault(f => f.Icon == icon);
            if (item != null) item.Count += count;
            else _list.Add(new Element
            {
                Icon = icon,
                Message = message,
                Count = count,
            });

            // Restarting instead of starting a second coroutine keeps a single consumer of _list.
            if (_routine != null)
                StopCoroutine(_routine);
            
            _routine = StartCoroutine(ShowElements());            
        }
        
        private IEnumerator ShowElements()
        {
            while (_list.Count > 0)
            {
                // With every slot taken the loop waits one frame and checks again, so notices wait
                // until OnHide frees a slot.
                var free = GetFreePoint();
                if (free == null)
                {
                    yield return null;
                    continue;
                }
                var item = _list[0];
                
                // The entry is removed only after the delay, so a matching Show during the wait
                // still adds to this entry's Count before it is spawned.
                yield return new WaitForSeconds(.05f);
                _list.RemoveAt(0);
                var element = Instantiate(_element, transform, false);
                element.Set(item.Message, item.Icon, item.Count);
                element.Point1 = free.transform.position;
                element.transform.position = free.transform.position;
                element.Point2 = transform.position;
                element.Animate();
                // Marking the slot as occupied before the next pass keeps GetFreePoint from
                // returning it again.
                free.Element = element;
                element.OnHide = OnHide;
            }
        }

        /// <summary>
        /// Compacts the slots. Each slot whose element is null or reports IsFree is cleared and
        /// takes the element from the slot at Index + 1, moving it to this slot's position. Example
        /// with three slots where slot 0 hides: slot 0 takes slot 1's element, then slot 1, now
        /// empty, takes slot 2's. The last slot has no successor, so the loop stops there.
        /// </summary>
        private void OnHide()
        {
            int index = 0;
            foreach (var item in _pointsList)
            {
                if (item.Element == null || item.Element.IsFree)
                {
                    item.Element = null;
                    index = item.Index + 1;
                    if (index == _pointsList.Count) break;
                    var point = _pointsList[index];
                    if(point.Element == null) continue;
                    item.Element = point.Element;
                    item.Element.Move(item.transform.position);
                    point.Element = null;
                }
            }
        }

        private Point GetFreePoint()
        {
            return _pointsList.Find(f => f.Element == null);
        }

        partial class Point
        {
            public int Index;
            public Transform transform;
            public UIConsoleElementComponent Element;
        }
        class Element
        {
            public string Icon;
            public string Message;
            public int Count;
        }
    }
}

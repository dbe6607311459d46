// Stand-in for DOTween (DG.Tweening.Sequence): tweens, intervals and callbacks laid on one timeline.
using System.Collections.Generic;

namespace DG.Tweening
{
    public sealed class Sequence : Tween
    {
        private const float Epsilon = 1e-5f;

        private class Item
        {
            public float At;
            public Tween Tween;
            public TweenCallback Callback;
            public bool Called;
        }

        private readonly List<Item> _items = new List<Item>();

        internal Sequence() { }

        internal void Add(float at, Tween tween)
        {
            DOTween.Unregister(tween);
            tween.sequence = this;
            _items.Add(new Item { At = at, Tween = tween });
            if (at + tween.FullDuration > duration) duration = at + tween.FullDuration;
        }

        internal void Add(float at, TweenCallback callback) => _items.Add(new Item { At = at, Callback = callback });

        /// <summary>
        /// The sequence's own ease is not applied here, so children are placed at the linear time,
        /// whereas DOTween eases a sequence's whole timeline.
        /// </summary>
        internal override void Goto(float position)
        {
            foreach (var item in _items)
            {
                if (position + Epsilon < item.At) continue;
                if (item.Callback != null)
                {
                    if (item.Called) continue;
                    item.Called = true;
                    item.Callback();
                }
                else
                {
                    var child = item.Tween;
                    child.Advance(position - item.At - child.elapsed);
                }
            }
        }

        internal override void NewLoop()
        {
            Goto(duration);
            RewindItems();
        }

        internal override void Rewind()
        {
            RewindItems();
            base.Rewind();
        }

        private void RewindItems()
        {
            for (var i = _items.Count - 1; i >= 0; i--)
            {
                _items[i].Called = false;
                _items[i].Tween?.Rewind();
            }
        }
    }
}

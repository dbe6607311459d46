// Stand-in for DOTween (DG.Tweening.Core.TweenerCore and its getter/setter delegates): tweens a value read and written through a getter and a setter.
using System;
using DG.Tweening.Plugins.Options;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);

    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        private readonly DOGetter<T1> _getter;
        private readonly DOSetter<T1> _setter;
        private readonly T1 _endValue;
        private readonly Func<T1, T1, float, T1> _lerp;
        private T1 _startValue;

        internal TweenerCore(DOGetter<T1> getter, DOSetter<T1> setter, T1 endValue, float duration, Func<T1, T1, float, T1> lerp)
        {
            _getter = getter;
            _setter = setter;
            _endValue = endValue;
            _lerp = lerp;
            this.duration = duration;
        }

        internal override void Startup() => _startValue = _getter();

        internal override void Apply(float progress) => _setter(_lerp(_startValue, _endValue, progress));
    }
}

namespace DG.Tweening.Plugins.Options
{
    public struct FloatOptions { }

    /// <summary>The options of tweens that have none (the shortcuts' vectors, rotations, colours).</summary>
    public struct NoOptions { }
}

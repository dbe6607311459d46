// Stand-in for Unity (AnimationCurve, Keyframe, Gradient): curves and gradients evaluated over their keys.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;

        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }
    }

    [Serializable]
    public class AnimationCurve
    {
        /// <summary>Keys in time order (the JSON of a curve lists them here).</summary>
        public Keyframe[] keys = new Keyframe[0];

        public AnimationCurve() { }

        /// <summary>
        /// The array passed in is kept as it is, and keys is a plain field, so changing its
        /// elements changes the curve at once; in Unity, keys is a property that hands out a copy.
        /// </summary>
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd) =>
            new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));

        /// <summary>The value at a time: clamped outside the keys, cubic Hermite between two keys.</summary>
        public float Evaluate(float time)
        {
            if (keys == null || keys.Length == 0) return 0f;
            if (time <= keys[0].time) return keys[0].value;
            var last = keys[keys.Length - 1];
            if (time >= last.time) return last.value;
            var i = 1;
            while (keys[i].time < time) i++;
            var a = keys[i - 1];
            var b = keys[i];
            var dt = b.time - a.time;
            var t = (time - a.time) / dt;
            float t2 = t * t, t3 = t2 * t;
            return (2f * t3 - 3f * t2 + 1f) * a.value + (t3 - 2f * t2 + t) * a.outTangent * dt
                 + (-2f * t3 + 3f * t2) * b.value + (t3 - t2) * b.inTangent * dt;
        }
    }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    [Serializable]
    public class Gradient
    {
        /// <summary>Keys in time order (the JSON of a gradient lists them here); white and opaque by default.</summary>
        public GradientColorKey[] colorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        public GradientAlphaKey[] alphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        /// <summary>The colour at a time in 0..1, blended linearly between the keys around it.</summary>
        public Color Evaluate(float time)
        {
            // Reads colorKeys and alphaKeys straight from their public fields, so edits to their
            // elements show up at once; Unity's colorKeys and alphaKeys properties hand out copies
            // instead.
            var c = Blend(colorKeys, k => k.time, k => (Vector4)k.color, time, Color.white);
            var a = Blend(alphaKeys, k => k.time, k => new Vector4(k.alpha, 0f, 0f, 0f), time, Vector4.one);
            return new Color(c.x, c.y, c.z, a.x);
        }

        private static Vector4 Blend<T>(T[] keys, Func<T, float> timeOf, Func<T, Vector4> valueOf, float time, Vector4 none)
        {
            if (keys == null || keys.Length == 0) return none;
            if (time <= timeOf(keys[0])) return valueOf(keys[0]);
            for (var i = 1; i < keys.Length; i++)
            {
                if (time > timeOf(keys[i])) continue;
                var t = Mathf.InverseLerp(timeOf(keys[i - 1]), timeOf(keys[i]), time);
                return valueOf(keys[i - 1]) + (valueOf(keys[i]) - valueOf(keys[i - 1])) * t;
            }
            return valueOf(keys[keys.Length - 1]);
        }
    }
}

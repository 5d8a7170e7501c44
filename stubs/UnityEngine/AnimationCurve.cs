// Stand-in for Unity's AnimationCurve and Keyframe: keys with flat tangents, evaluated by cubic Hermite interpolation, clamped outside the keys.
namespace UnityEngine
{
    public struct Keyframe
    {
        public float time { get; set; }
        public float value { get; set; }

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
        }
    }

    [System.Serializable]
    public class AnimationCurve
    {
        private Keyframe[] _keys;

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        // Copies in and out, sorted by time.
        public Keyframe[] keys
        {
            get { return (Keyframe[])_keys.Clone(); }
            set
            {
                _keys = value == null ? new Keyframe[0] : (Keyframe[])value.Clone();
                System.Array.Sort(_keys, (a, b) => a.time.CompareTo(b.time));
            }
        }

        public float Evaluate(float time)
        {
            if (_keys.Length == 0) return 0f;
            // Outside the keys this stub always clamps to the end values; Unity does so by default
            // too, but its preWrapMode and postWrapMode can change that, and this stub has
            // neither.
            if (time <= _keys[0].time) return _keys[0].value;
            Keyframe last = _keys[_keys.Length - 1];
            if (time >= last.time) return last.value;
            int i = 1;
            while (_keys[i].time < time) i++;
            Keyframe k0 = _keys[i - 1], k1 = _keys[i];
            float s = (time - k0.time) / (k1.time - k0.time);
            return k0.value + (k1.value - k0.value) * s * s * (3 - 2 * s);
        }
    }
}

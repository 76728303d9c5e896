// Stand-in for Unity's UnityEngine.Gradient: keys kept as Unity keeps them (16-bit times), real interpolation.
using System;

namespace UnityEngine
{
    public enum GradientMode { Blend = 0, Fixed = 1 }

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
    public class Gradient : IEquatable<Gradient>
    {
        private GradientColorKey[] m_ColorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        private GradientAlphaKey[] m_AlphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };
        private GradientMode m_Mode = GradientMode.Blend;

        public GradientColorKey[] colorKeys
        {
            get => (GradientColorKey[])m_ColorKeys.Clone();
            set => m_ColorKeys = ValidateColorKeys(value);
        }
        public GradientAlphaKey[] alphaKeys
        {
            get => (GradientAlphaKey[])m_AlphaKeys.Clone();
            set => m_AlphaKeys = ValidateAlphaKeys(value);
        }
        public GradientMode mode { get => m_Mode; set => m_Mode = value; }

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            m_ColorKeys = ValidateColorKeys(colorKeys);
            m_AlphaKeys = ValidateAlphaKeys(alphaKeys);
        }

        private static float WordTime(float t) => (float)(ushort)Mathf.RoundToInt(Mathf.Clamp01(t) * 65535f) / 65535f;

        private static GradientColorKey[] ValidateColorKeys(GradientColorKey[] keys)
        {
            if (keys == null) throw new ArgumentNullException("colorKeys");
            if (keys.Length > 8) throw new ArgumentException("Max 8 color keys and 8 alpha keys are allowed in a gradient.");
            if (keys.Length == 0) return new[] { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
            if (keys.Length == 1) return new[] { new GradientColorKey(keys[0].color, 0f), new GradientColorKey(keys[0].color, 1f) };
            GradientColorKey[] r = new GradientColorKey[keys.Length];
            for (int i = 0; i < r.Length; i++) r[i] = new GradientColorKey(keys[i].color, WordTime(keys[i].time));
            return r;
        }

        private static GradientAlphaKey[] ValidateAlphaKeys(GradientAlphaKey[] keys)
        {
            if (keys == null) throw new ArgumentNullException("alphaKeys");
            if (keys.Length > 8) throw new ArgumentException("Max 8 color keys and 8 alpha keys are allowed in a gradient.");
            if (keys.Length == 0) return new[] { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };
            if (keys.Length == 1) return new[] { new GradientAlphaKey(keys[0].alpha, 0f), new GradientAlphaKey(keys[0].alpha, 1f) };
            GradientAlphaKey[] r = new GradientAlphaKey[keys.Length];
            for (int i = 0; i < r.Length; i++) r[i] = new GradientAlphaKey(keys[i].alpha, WordTime(keys[i].time));
            return r;
        }

        // Finds the keys around time in time order; before the first key and after the last the end values hold.
        private int Find(float time, ReadOnlySpan<float> times, out int hi, out float t)
        {
            int n = times.Length, first = -1, last = -1;
            for (int i = 0; i < n; i++)
            {
                if (first < 0 || times[i] < times[first]) first = i;
                if (last < 0 || times[i] >= times[last]) last = i;
            }
            t = 0f;
            if (time <= times[first]) { hi = first; return first; }
            if (time >= times[last]) { hi = last; return last; }
            int l = first, h = last;
            for (int i = 0; i < n; i++)
            {
                if (times[i] <= time && times[i] >= times[l]) l = i;
                if (times[i] > time && times[i] < times[h]) h = i;
            }
            hi = h;
            if (m_Mode == GradientMode.Fixed) return h;
            t = (time - times[l]) / (times[h] - times[l]);
            return l;
        }

        public Color Evaluate(float time)
        {
            time = Mathf.Clamp01(time);
            GradientColorKey[] ck = m_ColorKeys;
            GradientAlphaKey[] ak = m_AlphaKeys;
            Span<float> ct = stackalloc float[ck.Length], at = stackalloc float[ak.Length];
            for (int i = 0; i < ct.Length; i++) ct[i] = ck[i].time;
            for (int i = 0; i < at.Length; i++) at[i] = ak[i].time;
            int c0 = Find(time, ct, out int c1, out float tc), a0 = Find(time, at, out int a1, out float ta);
            Color c = Color.LerpUnclamped(ck[c0].color, ck[c1].color, tc);
            c.a = ak[a0].alpha + (ak[a1].alpha - ak[a0].alpha) * ta;
            return c;
        }

        public bool Equals(Gradient other)
        {
            if (other is null) return false;
            if (ReferenceEquals(this, other)) return true;
            if (m_Mode != other.m_Mode || m_ColorKeys.Length != other.m_ColorKeys.Length || m_AlphaKeys.Length != other.m_AlphaKeys.Length) return false;
            for (int i = 0; i < m_ColorKeys.Length; i++) if (!m_ColorKeys[i].Equals(other.m_ColorKeys[i])) return false;
            for (int i = 0; i < m_AlphaKeys.Length; i++) if (!m_AlphaKeys[i].Equals(other.m_AlphaKeys[i])) return false;
            return true;
        }
        public override bool Equals(object o) => o is Gradient g && Equals(g);
        public override int GetHashCode() => m_ColorKeys.Length ^ (m_AlphaKeys.Length << 4);
    }
}

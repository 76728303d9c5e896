// Stand-in for Unity's UnityEngine.AnimationCurve/Keyframe/WrapMode: Unity's Hermite evaluation from the key tangents.
using System;

namespace UnityEngine
{
    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }

    [Serializable]
    public struct Keyframe
    {
        private float m_Time, m_Value, m_InTangent, m_OutTangent;
        private int m_TangentMode;

        public Keyframe(float time, float value) { m_Time = time; m_Value = value; m_InTangent = 0f; m_OutTangent = 0f; m_TangentMode = 0; }
        public Keyframe(float time, float value, float inTangent, float outTangent)
        { m_Time = time; m_Value = value; m_InTangent = inTangent; m_OutTangent = outTangent; m_TangentMode = 0; }

        public float time { get => m_Time; set => m_Time = value; }
        public float value { get => m_Value; set => m_Value = value; }
        public float inTangent { get => m_InTangent; set => m_InTangent = value; }
        public float outTangent { get => m_OutTangent; set => m_OutTangent = value; }
        public int tangentMode { get => m_TangentMode; set => m_TangentMode = value; }
    }

    [Serializable]
    public class AnimationCurve : IEquatable<AnimationCurve>
    {
        private Keyframe[] m_Curve = new Keyframe[0];
        private WrapMode m_PreInfinity = WrapMode.ClampForever, m_PostInfinity = WrapMode.ClampForever;

        public AnimationCurve() { }
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        public Keyframe[] keys
        {
            get => (Keyframe[])m_Curve.Clone();
            set
            {
                Keyframe[] k = value == null ? new Keyframe[0] : (Keyframe[])value.Clone();
                int[] order = new int[k.Length];
                for (int i = 0; i < order.Length; i++) order[i] = i;
                Array.Sort(order, (a, b) => k[a].time != k[b].time ? k[a].time.CompareTo(k[b].time) : a.CompareTo(b));
                m_Curve = Array.ConvertAll(order, i => k[i]);
            }
        }
        public Keyframe this[int index] => m_Curve[index];
        public int length => m_Curve.Length;
        public WrapMode preWrapMode { get => m_PreInfinity; set => m_PreInfinity = value; }
        public WrapMode postWrapMode { get => m_PostInfinity; set => m_PostInfinity = value; }

        public int AddKey(Keyframe key)
        {
            int i = 0;
            while (i < m_Curve.Length && m_Curve[i].time < key.time) i++;
            if (i < m_Curve.Length && m_Curve[i].time == key.time) return -1;
            Keyframe[] n = new Keyframe[m_Curve.Length + 1];
            Array.Copy(m_Curve, 0, n, 0, i);
            n[i] = key;
            Array.Copy(m_Curve, i, n, i + 1, m_Curve.Length - i);
            m_Curve = n;
            return i;
        }

        public int AddKey(float time, float value)
        {
            int index = AddKey(new Keyframe(time, value));
            if (index != -1) RecalculateSplineSlope(index, 0f);
            return index;
        }

        private void RecalculateSplineSlope(int key, float b)
        {
            int n = m_Curve.Length;
            if (n < 2) return;
            float m;
            if (key == 0) m = (m_Curve[1].value - m_Curve[0].value) / (m_Curve[1].time - m_Curve[0].time);
            else if (key == n - 1) m = (m_Curve[key].value - m_Curve[key - 1].value) / (m_Curve[key].time - m_Curve[key - 1].time);
            else
            {
                float dx1 = m_Curve[key].time - m_Curve[key - 1].time, dy1 = m_Curve[key].value - m_Curve[key - 1].value;
                float dx2 = m_Curve[key + 1].time - m_Curve[key].time, dy2 = m_Curve[key + 1].value - m_Curve[key].value;
                float m1 = Mathf.Abs(dx1) > 0.0001f ? dy1 / dx1 : 0f, m2 = Mathf.Abs(dx2) > 0.0001f ? dy2 / dx2 : 0f;
                m = (1f + b) * 0.5f * m1 + (1f - b) * 0.5f * m2;
            }
            m_Curve[key].inTangent = m;
            m_Curve[key].outTangent = m;
        }

        public void RemoveKey(int index)
        {
            if (index < 0 || index >= m_Curve.Length) throw new IndexOutOfRangeException("Index out of bounds.");
            Keyframe[] n = new Keyframe[m_Curve.Length - 1];
            Array.Copy(m_Curve, 0, n, 0, index);
            Array.Copy(m_Curve, index + 1, n, index, m_Curve.Length - index - 1);
            m_Curve = n;
        }

        public int MoveKey(int index, Keyframe key)
        {
            if (index < 0 || index >= m_Curve.Length) throw new IndexOutOfRangeException("Index out of bounds.");
            Keyframe old = m_Curve[index];
            RemoveKey(index);
            int i = AddKey(key);
            if (i == -1) { key.time = old.time; i = AddKey(key); }
            return i;
        }

        public float Evaluate(float time)
        {
            int n = m_Curve.Length;
            if (n == 0) return 0f;
            if (n == 1) return m_Curve[0].value;
            float beg = m_Curve[0].time, end = m_Curve[n - 1].time;
            if (time < beg) time = Wrap(time, beg, end, m_PreInfinity);
            else if (time > end) time = Wrap(time, beg, end, m_PostInfinity);
            if (time <= beg) return m_Curve[0].value;
            if (time >= end) return m_Curve[n - 1].value;
            int lo = 0, hi = n - 1;
            while (hi - lo > 1)
            {
                int mid = (lo + hi) / 2;
                if (m_Curve[mid].time <= time) lo = mid; else hi = mid;
            }
            Keyframe l = m_Curve[lo], r = m_Curve[hi];
            float dx = r.time - l.time, t = 0f, m1 = 0f, m2 = 0f;
            if (dx != 0f) { t = (time - l.time) / dx; m1 = l.outTangent * dx; m2 = r.inTangent * dx; }
            if (float.IsInfinity(m1) || float.IsNaN(m1) || float.IsInfinity(m2) || float.IsNaN(m2)) return l.value;
            float t2 = t * t, t3 = t2 * t;
            float a = 2f * t3 - 3f * t2 + 1f, b = t3 - 2f * t2 + t, c = t3 - t2, d = -2f * t3 + 3f * t2;
            return a * l.value + b * m1 + c * m2 + d * r.value;
        }

        private static float Wrap(float time, float beg, float end, WrapMode mode)
        {
            if (mode == WrapMode.Loop) return Mathf.Repeat(time - beg, end - beg) + beg;
            if (mode == WrapMode.PingPong) return Mathf.PingPong(time - beg, end - beg) + beg;
            return Mathf.Clamp(time, beg, end);
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            float tangent = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0f));
        }
        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd) =>
            new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));

        public bool Equals(AnimationCurve other)
        {
            if (other is null) return false;
            if (ReferenceEquals(this, other)) return true;
            if (m_PreInfinity != other.m_PreInfinity || m_PostInfinity != other.m_PostInfinity || m_Curve.Length != other.m_Curve.Length) return false;
            for (int i = 0; i < m_Curve.Length; i++) if (!m_Curve[i].Equals(other.m_Curve[i])) return false;
            return true;
        }
        public override bool Equals(object o) => o is AnimationCurve c && Equals(c);
        public override int GetHashCode() => m_Curve.Length;
    }
}

// Stand-in of Unity's AnimationCurve and Keyframe for the game's scripts, computed for real.
using System;

namespace UnityEngine
{
    /// <summary>
    /// One key of an AnimationCurve: a value at a time, with the slopes coming in and going out.
    /// </summary>
    public struct Keyframe
    {
        private float m_fTime;
        private float m_fValue;
        private float m_fInTangent;
        private float m_fOutTangent;

        /// <summary>
        /// A key with flat tangents.
        /// </summary>
        public Keyframe(float time, float value)
        {
            m_fTime = time;
            m_fValue = value;
            m_fInTangent = 0f;
            m_fOutTangent = 0f;
        }

        /// <summary>
        /// A key with the given in and out slopes.
        /// </summary>
        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            m_fTime = time;
            m_fValue = value;
            m_fInTangent = inTangent;
            m_fOutTangent = outTangent;
        }

        /// <summary>Time of the key.</summary>
        public float time
        {
            get { return m_fTime; }
            set { m_fTime = value; }
        }

        /// <summary>Value of the curve at the key.</summary>
        public float value
        {
            get { return m_fValue; }
            set { m_fValue = value; }
        }

        /// <summary>Slope arriving at the key (infinity makes the segment before it stepped).</summary>
        public float inTangent
        {
            get { return m_fInTangent; }
            set { m_fInTangent = value; }
        }

        /// <summary>Slope leaving the key (infinity makes the segment after it stepped).</summary>
        public float outTangent
        {
            get { return m_fOutTangent; }
            set { m_fOutTangent = value; }
        }
    }

    /// <summary>
    /// A curve through keys, evaluated with cubic Hermite segments and clamped outside its keys.
    /// Marked serializable so that a serialized field holding one is filled like Unity's deserializer does.
    /// </summary>
    [Serializable]
    public class AnimationCurve
    {
        private Keyframe[] m_aoKeys;

        /// <summary>
        /// A curve with no keys (evaluates to 0).
        /// </summary>
        public AnimationCurve()
        {
            m_aoKeys = new Keyframe[0];
        }

        /// <summary>
        /// A curve through the given keys.
        /// </summary>
        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        /// <summary>
        /// A copy of the keys, sorted by time; setting replaces them all.
        /// </summary>
        public Keyframe[] keys
        {
            get { return (Keyframe[])m_aoKeys.Clone(); }
            set
            {
                m_aoKeys = value == null ? new Keyframe[0] : (Keyframe[])value.Clone();
                Array.Sort(m_aoKeys, (oA, oB) => oA.time.CompareTo(oB.time));
            }
        }

        /// <summary>
        /// Number of keys.
        /// </summary>
        public int length
        {
            get { return m_aoKeys.Length; }
        }

        /// <summary>
        /// The key at an index.
        /// </summary>
        public Keyframe this[int index]
        {
            get { return m_aoKeys[index]; }
        }

        /// <summary>
        /// The value of the curve at a time; before the first key and after the last one it holds their values.
        /// </summary>
        public float Evaluate(float time)
        {
            int iCount = m_aoKeys.Length;
            if (iCount == 0)
            {
                return 0f;
            }
            // This stub always holds the end values outside the keys. Unity's AnimationCurve
            // follows its preWrapMode and postWrapMode there, and this stub has neither.
            if (time <= m_aoKeys[0].time)
            {
                return m_aoKeys[0].value;
            }
            if (time >= m_aoKeys[iCount - 1].time)
            {
                return m_aoKeys[iCount - 1].value;
            }

            // Last key at or before time.
            int iLow = 0;
            int iHigh = iCount - 1;
            while (iHigh - iLow > 1)
            {
                int iMid = (iLow + iHigh) / 2;
                if (m_aoKeys[iMid].time <= time)
                {
                    iLow = iMid;
                }
                else
                {
                    iHigh = iMid;
                }
            }
            return HermiteInterpolate(time, m_aoKeys[iLow], m_aoKeys[iHigh]);
        }

        /// <summary>
        /// Unity's cubic Hermite segment between two keys; stepped when a tangent is infinite.
        /// </summary>
        private static float HermiteInterpolate(float fTime, Keyframe oLhs, Keyframe oRhs)
        {
            float fDt = oRhs.time - oLhs.time;
            if (fDt <= 0f)
            {
                return oLhs.value;
            }
            float fM0 = oLhs.outTangent * fDt;
            float fM1 = oRhs.inTangent * fDt;
            if (!float.IsFinite(fM0) || !float.IsFinite(fM1))
            {
                return oLhs.value;
            }

            float fT = (fTime - oLhs.time) / fDt;
            float fT2 = fT * fT;
            float fT3 = fT2 * fT;
            float fA = 2f * fT3 - 3f * fT2 + 1f;
            float fB = fT3 - 2f * fT2 + fT;
            float fC = fT3 - fT2;
            float fD = -2f * fT3 + 3f * fT2;
            return fA * oLhs.value + fB * fM0 + fC * fM1 + fD * oRhs.value;
        }
    }
}

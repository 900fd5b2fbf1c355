// Stand-in of Unity's Vector2 and Vector3 for the game's scripts, computed for real.
using System;
using System.Globalization;

namespace UnityEngine
{
    /// <summary>
    /// A 2D vector or point.
    /// </summary>
    public struct Vector2 : IEquatable<Vector2>
    {
        private const float mk_fEPSILON = 0.00001f;
        private const float mk_fEQUAL_SQR = 9.99999944E-11f;

        /// <summary>X component.</summary>
        public float x;
        /// <summary>Y component.</summary>
        public float y;

        /// <summary>
        /// Builds a vector from its components.
        /// </summary>
        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        /// <summary>(0, 0).</summary>
        public static Vector2 zero
        {
            get { return new Vector2(0f, 0f); }
        }

        /// <summary>(1, 1).</summary>
        public static Vector2 one
        {
            get { return new Vector2(1f, 1f); }
        }

        /// <summary>
        /// Length of the vector.
        /// </summary>
        public float magnitude
        {
            get { return MathF.Sqrt(x * x + y * y); }
        }

        /// <summary>
        /// Squared length of the vector.
        /// </summary>
        public float sqrMagnitude
        {
            get { return x * x + y * y; }
        }

        /// <summary>
        /// The vector with a length of 1, or zero when it is too small.
        /// </summary>
        public Vector2 normalized
        {
            get
            {
                float fMag = magnitude;
                return fMag > mk_fEPSILON ? this / fMag : zero;
            }
        }

        /// <summary>
        /// Dot product of two vectors.
        /// </summary>
        public static float Dot(Vector2 lhs, Vector2 rhs)
        {
            return lhs.x * rhs.x + lhs.y * rhs.y;
        }

        /// <summary>
        /// Squared length of a vector.
        /// </summary>
        public static float SqrMagnitude(Vector2 a)
        {
            return a.x * a.x + a.y * a.y;
        }

        /// <summary>
        /// Moves towards a target with a critically damped spring, over Time.deltaTime.
        /// </summary>
        public static Vector2 SmoothDamp(Vector2 current, Vector2 target, ref Vector2 currentVelocity, float smoothTime)
        {
            return SmoothDamp(current, target, ref currentVelocity, smoothTime, Mathf.Infinity, Time.deltaTime);
        }

        /// <summary>
        /// Moves towards a target with a critically damped spring, with a top speed, over Time.deltaTime.
        /// </summary>
        public static Vector2 SmoothDamp(Vector2 current, Vector2 target, ref Vector2 currentVelocity, float smoothTime, float maxSpeed)
        {
            return SmoothDamp(current, target, ref currentVelocity, smoothTime, maxSpeed, Time.deltaTime);
        }

        /// <summary>
        /// Moves towards a target with a critically damped spring (Unity's formula).
        /// </summary>
        public static Vector2 SmoothDamp(Vector2 current, Vector2 target, ref Vector2 currentVelocity, float smoothTime, float maxSpeed, float deltaTime)
        {
            Vector3 vVelocity = currentVelocity;
            Vector3 vResult = Vector3.SmoothDamp(current, target, ref vVelocity, smoothTime, maxSpeed, deltaTime);
            currentVelocity = vVelocity;
            return vResult;
        }

        /// <summary>Adds two vectors.</summary>
        public static Vector2 operator +(Vector2 a, Vector2 b)
        {
            return new Vector2(a.x + b.x, a.y + b.y);
        }

        /// <summary>Subtracts two vectors.</summary>
        public static Vector2 operator -(Vector2 a, Vector2 b)
        {
            return new Vector2(a.x - b.x, a.y - b.y);
        }

        /// <summary>Negates a vector.</summary>
        public static Vector2 operator -(Vector2 a)
        {
            return new Vector2(-a.x, -a.y);
        }

        /// <summary>Multiplies a vector by a number.</summary>
        public static Vector2 operator *(Vector2 a, float d)
        {
            return new Vector2(a.x * d, a.y * d);
        }

        /// <summary>Multiplies a vector by a number.</summary>
        public static Vector2 operator *(float d, Vector2 a)
        {
            return new Vector2(a.x * d, a.y * d);
        }

        /// <summary>Divides a vector by a number.</summary>
        public static Vector2 operator /(Vector2 a, float d)
        {
            return new Vector2(a.x / d, a.y / d);
        }

        /// <summary>True when the vectors are approximately equal.</summary>
        public static bool operator ==(Vector2 lhs, Vector2 rhs)
        {
            return (lhs - rhs).sqrMagnitude < mk_fEQUAL_SQR;
        }

        /// <summary>True when the vectors are not approximately equal.</summary>
        public static bool operator !=(Vector2 lhs, Vector2 rhs)
        {
            return !(lhs == rhs);
        }

        /// <summary>Drops the z of a Vector3.</summary>
        public static implicit operator Vector2(Vector3 v)
        {
            return new Vector2(v.x, v.y);
        }

        /// <summary>Makes a Vector3 with a z of 0.</summary>
        public static implicit operator Vector3(Vector2 v)
        {
            return new Vector3(v.x, v.y, 0f);
        }

        /// <summary>Exact equality of the components.</summary>
        public bool Equals(Vector2 other)
        {
            return x.Equals(other.x) && y.Equals(other.y);
        }

        /// <summary>Exact equality of the components.</summary>
        public override bool Equals(object other)
        {
            return other is Vector2 && Equals((Vector2)other);
        }

        /// <summary>Hash of the components.</summary>
        public override int GetHashCode()
        {
            return x.GetHashCode() ^ (y.GetHashCode() << 2);
        }

        /// <summary>"(x, y)" with one decimal.</summary>
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1})", x, y);
        }
    }

    /// <summary>
    /// A 3D vector or point.
    /// </summary>
    public struct Vector3 : IEquatable<Vector3>
    {
        private const float mk_fEPSILON = 0.00001f;
        private const float mk_fEPSILON_NORMAL_SQRT = 1e-15f;
        private const float mk_fEQUAL_SQR = 9.99999944E-11f;

        /// <summary>X component.</summary>
        public float x;
        /// <summary>Y component.</summary>
        public float y;
        /// <summary>Z component.</summary>
        public float z;

        /// <summary>
        /// Builds a vector from its components.
        /// </summary>
        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        #region Constants

        /// <summary>(0, 0, 0).</summary>
        public static Vector3 zero
        {
            get { return new Vector3(0f, 0f, 0f); }
        }

        /// <summary>(1, 1, 1).</summary>
        public static Vector3 one
        {
            get { return new Vector3(1f, 1f, 1f); }
        }

        /// <summary>(0, 1, 0).</summary>
        public static Vector3 up
        {
            get { return new Vector3(0f, 1f, 0f); }
        }

        /// <summary>(0, -1, 0).</summary>
        public static Vector3 down
        {
            get { return new Vector3(0f, -1f, 0f); }
        }

        /// <summary>(-1, 0, 0).</summary>
        public static Vector3 left
        {
            get { return new Vector3(-1f, 0f, 0f); }
        }

        /// <summary>(1, 0, 0).</summary>
        public static Vector3 right
        {
            get { return new Vector3(1f, 0f, 0f); }
        }

        /// <summary>(0, 0, 1).</summary>
        public static Vector3 forward
        {
            get { return new Vector3(0f, 0f, 1f); }
        }

        /// <summary>(0, 0, -1).</summary>
        public static Vector3 back
        {
            get { return new Vector3(0f, 0f, -1f); }
        }

        #endregion

        #region Instance members

        /// <summary>
        /// Length of the vector.
        /// </summary>
        public float magnitude
        {
            get { return MathF.Sqrt(x * x + y * y + z * z); }
        }

        /// <summary>
        /// Squared length of the vector.
        /// </summary>
        public float sqrMagnitude
        {
            get { return x * x + y * y + z * z; }
        }

        /// <summary>
        /// The vector with a length of 1, or zero when it is too small.
        /// </summary>
        public Vector3 normalized
        {
            get { return Normalize(this); }
        }

        /// <summary>
        /// Makes this vector a length of 1 (zero when it is too small).
        /// </summary>
        public void Normalize()
        {
            this = Normalize(this);
        }

        /// <summary>
        /// Multiplies this vector component-wise by another.
        /// </summary>
        public void Scale(Vector3 scale)
        {
            x *= scale.x;
            y *= scale.y;
            z *= scale.z;
        }

        #endregion

        #region Static functions

        /// <summary>
        /// The vector with a length of 1, or zero when it is too small.
        /// </summary>
        public static Vector3 Normalize(Vector3 value)
        {
            float fMag = value.magnitude;
            return fMag > mk_fEPSILON ? value / fMag : zero;
        }

        /// <summary>
        /// Component-wise product of two vectors.
        /// </summary>
        public static Vector3 Scale(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        }

        /// <summary>
        /// Distance between two points.
        /// </summary>
        public static float Distance(Vector3 a, Vector3 b)
        {
            return (a - b).magnitude;
        }

        /// <summary>
        /// Squared length of a vector.
        /// </summary>
        public static float SqrMagnitude(Vector3 vector)
        {
            return vector.x * vector.x + vector.y * vector.y + vector.z * vector.z;
        }

        /// <summary>
        /// Dot product of two vectors.
        /// </summary>
        public static float Dot(Vector3 lhs, Vector3 rhs)
        {
            return lhs.x * rhs.x + lhs.y * rhs.y + lhs.z * rhs.z;
        }

        /// <summary>
        /// Cross product of two vectors.
        /// </summary>
        public static Vector3 Cross(Vector3 lhs, Vector3 rhs)
        {
            return new Vector3(
                lhs.y * rhs.z - lhs.z * rhs.y,
                lhs.z * rhs.x - lhs.x * rhs.z,
                lhs.x * rhs.y - lhs.y * rhs.x);
        }

        /// <summary>
        /// Unsigned angle in degrees between two vectors (0 when one is too small).
        /// </summary>
        public static float Angle(Vector3 from, Vector3 to)
        {
            float fDenominator = MathF.Sqrt(from.sqrMagnitude * to.sqrMagnitude);
            if (fDenominator < mk_fEPSILON_NORMAL_SQRT)
            {
                return 0f;
            }
            float fDot = Mathf.Clamp(Dot(from, to) / fDenominator, -1f, 1f);
            return MathF.Acos(fDot) * Mathf.Rad2Deg;
        }

        /// <summary>
        /// Linear interpolation between two points, t clamped to [0, 1].
        /// </summary>
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            t = Mathf.Clamp01(t);
            return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        }

        /// <summary>
        /// Moves towards a target with a critically damped spring, over Time.deltaTime.
        /// </summary>
        public static Vector3 SmoothDamp(Vector3 current, Vector3 target, ref Vector3 currentVelocity, float smoothTime)
        {
            return SmoothDamp(current, target, ref currentVelocity, smoothTime, Mathf.Infinity, Time.deltaTime);
        }

        /// <summary>
        /// Moves towards a target with a critically damped spring, with a top speed, over Time.deltaTime.
        /// </summary>
        public static Vector3 SmoothDamp(Vector3 current, Vector3 target, ref Vector3 currentVelocity, float smoothTime, float maxSpeed)
        {
            return SmoothDamp(current, target, ref currentVelocity, smoothTime, maxSpeed, Time.deltaTime);
        }

        /// <summary>
        /// Moves towards a target with a critically damped spring (Unity's formula).
        /// </summary>
        public static Vector3 SmoothDamp(Vector3 current, Vector3 target, ref Vector3 currentVelocity, float smoothTime, float maxSpeed, float deltaTime)
        {
            smoothTime = Mathf.Max(0.0001f, smoothTime);
            float fOmega = 2f / smoothTime;
            float fX = fOmega * deltaTime;
            float fExp = 1f / (1f + fX + 0.48f * fX * fX + 0.235f * fX * fX * fX);

            Vector3 vChange = current - target;
            Vector3 vOriginalTo = target;

            // Clamp the change to the top speed.
            float fMaxChange = maxSpeed * smoothTime;
            float fSqrMag = vChange.sqrMagnitude;
            if (fSqrMag > fMaxChange * fMaxChange)
            {
                vChange = vChange / MathF.Sqrt(fSqrMag) * fMaxChange;
            }
            target = current - vChange;

            Vector3 vTemp = (currentVelocity + fOmega * vChange) * deltaTime;
            currentVelocity = (currentVelocity - fOmega * vTemp) * fExp;
            Vector3 vOutput = target + (vChange + vTemp) * fExp;

            // Do not overshoot.
            if (Dot(vOriginalTo - current, vOutput - vOriginalTo) > 0f)
            {
                vOutput = vOriginalTo;
                currentVelocity = (vOutput - vOriginalTo) / deltaTime;
            }
            return vOutput;
        }

        #endregion

        #region Operators

        /// <summary>Adds two vectors.</summary>
        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        /// <summary>Subtracts two vectors.</summary>
        public static Vector3 operator -(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        /// <summary>Negates a vector.</summary>
        public static Vector3 operator -(Vector3 a)
        {
            return new Vector3(-a.x, -a.y, -a.z);
        }

        /// <summary>Multiplies a vector by a number.</summary>
        public static Vector3 operator *(Vector3 a, float d)
        {
            return new Vector3(a.x * d, a.y * d, a.z * d);
        }

        /// <summary>Multiplies a vector by a number.</summary>
        public static Vector3 operator *(float d, Vector3 a)
        {
            return new Vector3(a.x * d, a.y * d, a.z * d);
        }

        /// <summary>Divides a vector by a number.</summary>
        public static Vector3 operator /(Vector3 a, float d)
        {
            return new Vector3(a.x / d, a.y / d, a.z / d);
        }

        /// <summary>True when the vectors are approximately equal.</summary>
        public static bool operator ==(Vector3 lhs, Vector3 rhs)
        {
            return (lhs - rhs).sqrMagnitude < mk_fEQUAL_SQR;
        }

        /// <summary>True when the vectors are not approximately equal.</summary>
        public static bool operator !=(Vector3 lhs, Vector3 rhs)
        {
            return !(lhs == rhs);
        }

        #endregion

        /// <summary>Exact equality of the components.</summary>
        public bool Equals(Vector3 other)
        {
            return x.Equals(other.x) && y.Equals(other.y) && z.Equals(other.z);
        }

        /// <summary>Exact equality of the components.</summary>
        public override bool Equals(object other)
        {
            return other is Vector3 && Equals((Vector3)other);
        }

        /// <summary>Hash of the components.</summary>
        public override int GetHashCode()
        {
            return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2);
        }

        /// <summary>"(x, y, z)" with one decimal.</summary>
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z);
        }
    }
}

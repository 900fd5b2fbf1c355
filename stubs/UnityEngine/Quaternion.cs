// Stand-in of Unity's Quaternion for the game's scripts, computed for real.
using System;
using System.Globalization;

namespace UnityEngine
{
    /// <summary>
    /// A rotation, as a unit quaternion (x, y, z, w).
    /// </summary>
    public struct Quaternion : IEquatable<Quaternion>
    {
        private const float mk_fEPSILON = 0.000001f;

        /// <summary>X component.</summary>
        public float x;
        /// <summary>Y component.</summary>
        public float y;
        /// <summary>Z component.</summary>
        public float z;
        /// <summary>W (real) component.</summary>
        public float w;

        /// <summary>
        /// Builds a quaternion from its components.
        /// </summary>
        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        /// <summary>
        /// The rotation that does nothing.
        /// </summary>
        public static Quaternion identity
        {
            get { return new Quaternion(0f, 0f, 0f, 1f); }
        }

        /// <summary>
        /// The rotation as Euler angles in degrees, each in [0, 360) (Unity's Z, then X, then Y order).
        /// </summary>
        public Vector3 eulerAngles
        {
            get { return ToEuler(this); }
            set { this = Euler(value); }
        }

        #region Building rotations

        /// <summary>
        /// Rotation of z degrees around z, then x around x, then y around y.
        /// </summary>
        public static Quaternion Euler(float x, float y, float z)
        {
            double dHx = x * Math.PI / 360.0;
            double dHy = y * Math.PI / 360.0;
            double dHz = z * Math.PI / 360.0;
            double dSx = Math.Sin(dHx), dCx = Math.Cos(dHx);
            double dSy = Math.Sin(dHy), dCy = Math.Cos(dHy);
            double dSz = Math.Sin(dHz), dCz = Math.Cos(dHz);

            // qy * qx * qz
            return new Quaternion(
                (float)(dCy * dSx * dCz + dSy * dCx * dSz),
                (float)(dSy * dCx * dCz - dCy * dSx * dSz),
                (float)(dCy * dCx * dSz - dSy * dSx * dCz),
                (float)(dCy * dCx * dCz + dSy * dSx * dSz));
        }

        /// <summary>
        /// Rotation of euler.z degrees around z, then euler.x around x, then euler.y around y.
        /// </summary>
        public static Quaternion Euler(Vector3 euler)
        {
            return Euler(euler.x, euler.y, euler.z);
        }

        /// <summary>
        /// Rotation of angle degrees around axis.
        /// </summary>
        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            Vector3 vAxis = axis.normalized;
            if (vAxis.sqrMagnitude == 0f)
            {
                return identity;
            }
            double dHalf = angle * Math.PI / 360.0;
            float fSin = (float)Math.Sin(dHalf);
            return new Quaternion(vAxis.x * fSin, vAxis.y * fSin, vAxis.z * fSin, (float)Math.Cos(dHalf));
        }

        /// <summary>
        /// Rotation looking along forward with its up towards Vector3.up.
        /// </summary>
        public static Quaternion LookRotation(Vector3 forward)
        {
            return LookRotation(forward, Vector3.up);
        }

        /// <summary>
        /// Rotation looking along forward with its up towards upwards (identity when forward is zero).
        /// </summary>
        public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
        {
            Vector3 vZ = forward.normalized;
            if (vZ.sqrMagnitude == 0f)
            {
                return identity;
            }
            Vector3 vX = Vector3.Cross(upwards, vZ);
            if (vX.sqrMagnitude < 1e-12f)
            {
                // Up is along forward: take any axis across forward.
                vX = Vector3.Cross(Mathf.Abs(vZ.y) < 0.9f ? Vector3.up : Vector3.right, vZ);
            }
            vX = vX.normalized;
            Vector3 vY = Vector3.Cross(vZ, vX);
            return FromAxes(vX, vY, vZ);
        }

        /// <summary>
        /// Shortest rotation that turns the direction fromDirection into toDirection.
        /// </summary>
        public static Quaternion FromToRotation(Vector3 fromDirection, Vector3 toDirection)
        {
            Vector3 vFrom = fromDirection.normalized;
            Vector3 vTo = toDirection.normalized;
            if (vFrom.sqrMagnitude == 0f || vTo.sqrMagnitude == 0f)
            {
                return identity;
            }
            float fDot = Vector3.Dot(vFrom, vTo);
            if (fDot >= 1f - mk_fEPSILON)
            {
                return identity;
            }
            if (fDot <= -1f + mk_fEPSILON)
            {
                // Opposite directions: half a turn around any axis across fromDirection.
                Vector3 vAxis = Vector3.Cross(Mathf.Abs(vFrom.x) < 0.9f ? Vector3.right : Vector3.up, vFrom);
                return AngleAxis(180f, vAxis);
            }
            Vector3 vCross = Vector3.Cross(vFrom, vTo);
            return Normalize(new Quaternion(vCross.x, vCross.y, vCross.z, 1f + fDot));
        }

        /// <summary>
        /// The opposite rotation.
        /// </summary>
        public static Quaternion Inverse(Quaternion rotation)
        {
            float fNorm = rotation.x * rotation.x + rotation.y * rotation.y + rotation.z * rotation.z + rotation.w * rotation.w;
            if (fNorm == 0f)
            {
                return rotation;
            }
            float fInv = 1f / fNorm;
            return new Quaternion(-rotation.x * fInv, -rotation.y * fInv, -rotation.z * fInv, rotation.w * fInv);
        }

        /// <summary>
        /// Interpolates between two rotations along the shorter way and normalizes, t clamped to [0, 1].
        /// </summary>
        public static Quaternion Lerp(Quaternion a, Quaternion b, float t)
        {
            t = Mathf.Clamp01(t);
            if (Dot(a, b) < 0f)
            {
                b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
            }
            Quaternion qResult = new Quaternion(
                a.x + (b.x - a.x) * t,
                a.y + (b.y - a.y) * t,
                a.z + (b.z - a.z) * t,
                a.w + (b.w - a.w) * t);
            return Normalize(qResult);
        }

        #endregion

        #region Operators

        /// <summary>
        /// Combines two rotations: rhs first, then lhs.
        /// </summary>
        public static Quaternion operator *(Quaternion lhs, Quaternion rhs)
        {
            return new Quaternion(
                lhs.w * rhs.x + lhs.x * rhs.w + lhs.y * rhs.z - lhs.z * rhs.y,
                lhs.w * rhs.y + lhs.y * rhs.w + lhs.z * rhs.x - lhs.x * rhs.z,
                lhs.w * rhs.z + lhs.z * rhs.w + lhs.x * rhs.y - lhs.y * rhs.x,
                lhs.w * rhs.w - lhs.x * rhs.x - lhs.y * rhs.y - lhs.z * rhs.z);
        }

        /// <summary>
        /// Rotates a point.
        /// </summary>
        public static Vector3 operator *(Quaternion rotation, Vector3 point)
        {
            float fX = rotation.x * 2f;
            float fY = rotation.y * 2f;
            float fZ = rotation.z * 2f;
            float fXX = rotation.x * fX;
            float fYY = rotation.y * fY;
            float fZZ = rotation.z * fZ;
            float fXY = rotation.x * fY;
            float fXZ = rotation.x * fZ;
            float fYZ = rotation.y * fZ;
            float fWX = rotation.w * fX;
            float fWY = rotation.w * fY;
            float fWZ = rotation.w * fZ;

            return new Vector3(
                (1f - (fYY + fZZ)) * point.x + (fXY - fWZ) * point.y + (fXZ + fWY) * point.z,
                (fXY + fWZ) * point.x + (1f - (fXX + fZZ)) * point.y + (fYZ - fWX) * point.z,
                (fXZ - fWY) * point.x + (fYZ + fWX) * point.y + (1f - (fXX + fYY)) * point.z);
        }

        /// <summary>
        /// True when both stand for the same rotation (dot product close to 1).
        /// </summary>
        public static bool operator ==(Quaternion lhs, Quaternion rhs)
        {
            return Dot(lhs, rhs) > 1f - mk_fEPSILON;
        }

        /// <summary>
        /// True when they stand for different rotations.
        /// </summary>
        public static bool operator !=(Quaternion lhs, Quaternion rhs)
        {
            return !(lhs == rhs);
        }

        #endregion

        #region Helpers

        private static float Dot(Quaternion a, Quaternion b)
        {
            return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
        }

        private static Quaternion Normalize(Quaternion q)
        {
            float fMag = MathF.Sqrt(Dot(q, q));
            if (fMag < Mathf.Epsilon)
            {
                return identity;
            }
            return new Quaternion(q.x / fMag, q.y / fMag, q.z / fMag, q.w / fMag);
        }

        /// <summary>
        /// Quaternion of the rotation matrix whose columns are the given axes.
        /// </summary>
        private static Quaternion FromAxes(Vector3 vX, Vector3 vY, Vector3 vZ)
        {
            double m00 = vX.x, m01 = vY.x, m02 = vZ.x;
            double m10 = vX.y, m11 = vY.y, m12 = vZ.y;
            double m20 = vX.z, m21 = vY.z, m22 = vZ.z;
            double dTrace = m00 + m11 + m22;
            double dX, dY, dZ, dW;
            if (dTrace > 0.0)
            {
                double dS = Math.Sqrt(dTrace + 1.0) * 2.0;
                dW = 0.25 * dS;
                dX = (m21 - m12) / dS;
                dY = (m02 - m20) / dS;
                dZ = (m10 - m01) / dS;
            }
            else if (m00 > m11 && m00 > m22)
            {
                double dS = Math.Sqrt(1.0 + m00 - m11 - m22) * 2.0;
                dW = (m21 - m12) / dS;
                dX = 0.25 * dS;
                dY = (m01 + m10) / dS;
                dZ = (m02 + m20) / dS;
            }
            else if (m11 > m22)
            {
                double dS = Math.Sqrt(1.0 + m11 - m00 - m22) * 2.0;
                dW = (m02 - m20) / dS;
                dX = (m01 + m10) / dS;
                dY = 0.25 * dS;
                dZ = (m12 + m21) / dS;
            }
            else
            {
                double dS = Math.Sqrt(1.0 + m22 - m00 - m11) * 2.0;
                dW = (m10 - m01) / dS;
                dX = (m02 + m20) / dS;
                dY = (m12 + m21) / dS;
                dZ = 0.25 * dS;
            }
            return Normalize(new Quaternion((float)dX, (float)dY, (float)dZ, (float)dW));
        }

        /// <summary>
        /// Euler angles (Z, then X, then Y order) of a rotation, each in [0, 360).
        /// </summary>
        private static Vector3 ToEuler(Quaternion q)
        {
            double dX = q.x, dY = q.y, dZ = q.z, dW = q.w;
            double dNorm = dX * dX + dY * dY + dZ * dZ + dW * dW;
            if (dNorm < 1e-12)
            {
                return Vector3.zero;
            }
            double dS = 2.0 / dNorm;

            // The needed terms of the rotation matrix (R = Ry * Rx * Rz).
            double m00 = 1.0 - dS * (dY * dY + dZ * dZ);
            double m02 = dS * (dX * dZ + dW * dY);
            double m10 = dS * (dX * dY + dW * dZ);
            double m11 = 1.0 - dS * (dX * dX + dZ * dZ);
            double m12 = dS * (dY * dZ - dW * dX);
            double m20 = dS * (dX * dZ - dW * dY);
            double m22 = 1.0 - dS * (dX * dX + dY * dY);

            double dSinX = Math.Clamp(-m12, -1.0, 1.0);
            double dAngleX = Math.Asin(dSinX);
            double dAngleY, dAngleZ;
            if (Math.Abs(dSinX) < 0.999999)
            {
                dAngleY = Math.Atan2(m02, m22);
                dAngleZ = Math.Atan2(m10, m11);
            }
            else
            {
                // Gimbal lock: put the whole turn on y.
                dAngleY = Math.Atan2(-m20, m00);
                dAngleZ = 0.0;
            }
            return new Vector3(ToDegrees360(dAngleX), ToDegrees360(dAngleY), ToDegrees360(dAngleZ));
        }

        private static float ToDegrees360(double dRadians)
        {
            double dDegrees = dRadians * 180.0 / Math.PI;
            dDegrees %= 360.0;
            if (dDegrees <= 0.0)
            {
                // Also turns -0 into 0.
                dDegrees += 360.0;
            }
            float fDegrees = (float)dDegrees;
            return fDegrees >= 360f ? 0f : fDegrees;
        }

        #endregion

        /// <summary>Exact equality of the components.</summary>
        public bool Equals(Quaternion other)
        {
            return x.Equals(other.x) && y.Equals(other.y) && z.Equals(other.z) && w.Equals(other.w);
        }

        /// <summary>Exact equality of the components.</summary>
        public override bool Equals(object other)
        {
            return other is Quaternion && Equals((Quaternion)other);
        }

        /// <summary>Hash of the components.</summary>
        public override int GetHashCode()
        {
            return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1);
        }

        /// <summary>"(x, y, z, w)" with one decimal.</summary>
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w);
        }
    }
}

// Stand-in of Unity's Rect, Bounds, Plane and Ray for the game's scripts, computed for real.
using System;
using System.Globalization;

namespace UnityEngine
{
    /// <summary>
    /// A 2D rectangle from its x, y corner and its width and height.
    /// </summary>
    public struct Rect : IEquatable<Rect>
    {
        private float m_fX;
        private float m_fY;
        private float m_fWidth;
        private float m_fHeight;

        /// <summary>
        /// Builds a rectangle from its corner and size.
        /// </summary>
        public Rect(float x, float y, float width, float height)
        {
            m_fX = x;
            m_fY = y;
            m_fWidth = width;
            m_fHeight = height;
        }

        /// <summary>X of the corner.</summary>
        public float x
        {
            get { return m_fX; }
            set { m_fX = value; }
        }

        /// <summary>Y of the corner.</summary>
        public float y
        {
            get { return m_fY; }
            set { m_fY = value; }
        }

        /// <summary>Width.</summary>
        public float width
        {
            get { return m_fWidth; }
            set { m_fWidth = value; }
        }

        /// <summary>Height.</summary>
        public float height
        {
            get { return m_fHeight; }
            set { m_fHeight = value; }
        }

        /// <summary>True when the point's x and y are within the rectangle (its right and top edges excluded).</summary>
        public bool Contains(Vector3 point)
        {
            return point.x >= m_fX && point.x < m_fX + m_fWidth && point.y >= m_fY && point.y < m_fY + m_fHeight;
        }

        /// <summary>True when both rectangles have the same values.</summary>
        public static bool operator ==(Rect lhs, Rect rhs)
        {
            return lhs.Equals(rhs);
        }

        /// <summary>True when the rectangles differ.</summary>
        public static bool operator !=(Rect lhs, Rect rhs)
        {
            return !lhs.Equals(rhs);
        }

        /// <summary>Exact equality of the values.</summary>
        public bool Equals(Rect other)
        {
            return m_fX.Equals(other.m_fX) && m_fY.Equals(other.m_fY) && m_fWidth.Equals(other.m_fWidth) && m_fHeight.Equals(other.m_fHeight);
        }

        /// <summary>Exact equality of the values.</summary>
        public override bool Equals(object other)
        {
            return other is Rect && Equals((Rect)other);
        }

        /// <summary>Hash of the values.</summary>
        public override int GetHashCode()
        {
            return m_fX.GetHashCode() ^ (m_fWidth.GetHashCode() << 2) ^ (m_fY.GetHashCode() >> 2) ^ (m_fHeight.GetHashCode() >> 1);
        }

        /// <summary>"(x:.., y:.., width:.., height:..)" with two decimals.</summary>
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", x, y, width, height);
        }
    }

    /// <summary>
    /// An axis-aligned box, from its center and extents (half its size).
    /// </summary>
    public struct Bounds : IEquatable<Bounds>
    {
        private Vector3 m_vCenter;
        private Vector3 m_vExtents;

        /// <summary>
        /// Builds a box from its center and its full size.
        /// </summary>
        public Bounds(Vector3 center, Vector3 size)
        {
            m_vCenter = center;
            m_vExtents = size * 0.5f;
        }

        /// <summary>Center of the box.</summary>
        public Vector3 center
        {
            get { return m_vCenter; }
            set { m_vCenter = value; }
        }

        /// <summary>Full size of the box (twice the extents).</summary>
        public Vector3 size
        {
            get { return m_vExtents * 2f; }
            set { m_vExtents = value * 0.5f; }
        }

        /// <summary>Half the size of the box.</summary>
        public Vector3 extents
        {
            get { return m_vExtents; }
            set { m_vExtents = value; }
        }

        /// <summary>Smallest corner (center - extents).</summary>
        public Vector3 min
        {
            get { return m_vCenter - m_vExtents; }
            set { SetMinMax(value, max); }
        }

        /// <summary>Largest corner (center + extents).</summary>
        public Vector3 max
        {
            get { return m_vCenter + m_vExtents; }
            set { SetMinMax(min, value); }
        }

        /// <summary>
        /// Sets the box from its two corners.
        /// </summary>
        public void SetMinMax(Vector3 min, Vector3 max)
        {
            m_vExtents = (max - min) * 0.5f;
            m_vCenter = min + m_vExtents;
        }

        /// <summary>
        /// True when the point is inside the box or on its faces.
        /// </summary>
        public bool Contains(Vector3 point)
        {
            Vector3 vMin = min;
            Vector3 vMax = max;
            return point.x >= vMin.x && point.x <= vMax.x
                && point.y >= vMin.y && point.y <= vMax.y
                && point.z >= vMin.z && point.z <= vMax.z;
        }

        /// <summary>
        /// True when the two boxes overlap or touch.
        /// </summary>
        public bool Intersects(Bounds bounds)
        {
            Vector3 vMin = min;
            Vector3 vMax = max;
            Vector3 vOtherMin = bounds.min;
            Vector3 vOtherMax = bounds.max;
            return vMin.x <= vOtherMax.x && vMax.x >= vOtherMin.x
                && vMin.y <= vOtherMax.y && vMax.y >= vOtherMin.y
                && vMin.z <= vOtherMax.z && vMax.z >= vOtherMin.z;
        }

        /// <summary>
        /// Grows the box to hold the point.
        /// </summary>
        public void Encapsulate(Vector3 point)
        {
            Vector3 vMin = min;
            Vector3 vMax = max;
            SetMinMax(
                new Vector3(Math.Min(vMin.x, point.x), Math.Min(vMin.y, point.y), Math.Min(vMin.z, point.z)),
                new Vector3(Math.Max(vMax.x, point.x), Math.Max(vMax.y, point.y), Math.Max(vMax.z, point.z)));
        }

        /// <summary>
        /// Grows the box to hold another box.
        /// </summary>
        public void Encapsulate(Bounds bounds)
        {
            Encapsulate(bounds.center - bounds.extents);
            Encapsulate(bounds.center + bounds.extents);
        }

        /// <summary>True when both boxes have the same center and extents.</summary>
        public static bool operator ==(Bounds lhs, Bounds rhs)
        {
            return lhs.center == rhs.center && lhs.extents == rhs.extents;
        }

        /// <summary>True when the boxes differ.</summary>
        public static bool operator !=(Bounds lhs, Bounds rhs)
        {
            return !(lhs == rhs);
        }

        /// <summary>Exact equality of center and extents.</summary>
        public bool Equals(Bounds other)
        {
            return m_vCenter.Equals(other.m_vCenter) && m_vExtents.Equals(other.m_vExtents);
        }

        /// <summary>Exact equality of center and extents.</summary>
        public override bool Equals(object other)
        {
            return other is Bounds && Equals((Bounds)other);
        }

        /// <summary>Hash of center and extents.</summary>
        public override int GetHashCode()
        {
            return m_vCenter.GetHashCode() ^ (m_vExtents.GetHashCode() << 2);
        }

        /// <summary>"Center: (..), Extents: (..)".</summary>
        public override string ToString()
        {
            return string.Format("Center: {0}, Extents: {1}", m_vCenter, m_vExtents);
        }
    }

    /// <summary>
    /// A plane: the points p where Dot(normal, p) + distance is 0.
    /// </summary>
    public struct Plane
    {
        private Vector3 m_vNormal;
        private float m_fDistance;

        /// <summary>
        /// Builds the plane through inPoint with the given normal (normalized).
        /// </summary>
        public Plane(Vector3 inNormal, Vector3 inPoint)
        {
            m_vNormal = inNormal.normalized;
            m_fDistance = -Vector3.Dot(m_vNormal, inPoint);
        }

        /// <summary>Unit normal of the plane.</summary>
        public Vector3 normal
        {
            get { return m_vNormal; }
            set { m_vNormal = value; }
        }

        /// <summary>Signed distance from the plane to the origin, along the normal.</summary>
        public float distance
        {
            get { return m_fDistance; }
            set { m_fDistance = value; }
        }

        /// <summary>
        /// Signed distance from the plane to a point (positive on the normal's side).
        /// </summary>
        public float GetDistanceToPoint(Vector3 point)
        {
            return Vector3.Dot(m_vNormal, point) + m_fDistance;
        }

        /// <summary>
        /// True when the ray meets the plane ahead of its origin; enter is the distance along the ray
        /// (negative when the plane is behind, 0 when the ray is parallel).
        /// </summary>
        public bool Raycast(Ray ray, out float enter)
        {
            float fVdot = Vector3.Dot(ray.direction, m_vNormal);
            float fNdot = -Vector3.Dot(ray.origin, m_vNormal) - m_fDistance;
            if (Mathf.Approximately(fVdot, 0f))
            {
                enter = 0f;
                return false;
            }
            enter = fNdot / fVdot;
            return enter > 0f;
        }

        /// <summary>"(normal:(..), distance:..)".</summary>
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "(normal:{0}, distance:{1:F1})", m_vNormal, m_fDistance);
        }
    }

    /// <summary>
    /// A half-line from an origin along a unit direction.
    /// </summary>
    public struct Ray
    {
        private Vector3 m_vOrigin;
        private Vector3 m_vDirection;

        /// <summary>
        /// Builds a ray; the direction is normalized.
        /// </summary>
        public Ray(Vector3 origin, Vector3 direction)
        {
            m_vOrigin = origin;
            m_vDirection = direction.normalized;
        }

        /// <summary>Start of the ray.</summary>
        public Vector3 origin
        {
            get { return m_vOrigin; }
            set { m_vOrigin = value; }
        }

        /// <summary>Unit direction of the ray (normalized when set).</summary>
        public Vector3 direction
        {
            get { return m_vDirection; }
            set { m_vDirection = value.normalized; }
        }

        /// <summary>
        /// The point at distance units along the ray.
        /// </summary>
        public Vector3 GetPoint(float distance)
        {
            return m_vOrigin + m_vDirection * distance;
        }

        /// <summary>"Origin: (..), Dir: (..)".</summary>
        public override string ToString()
        {
            return string.Format("Origin: {0}, Dir: {1}", m_vOrigin, m_vDirection);
        }
    }
}

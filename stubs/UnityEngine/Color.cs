// Stand-in of Unity's Color for the game's scripts, computed for real.
using System;
using System.Globalization;

namespace UnityEngine
{
    /// <summary>
    /// An RGBA color, each component in [0, 1].
    /// </summary>
    public struct Color : IEquatable<Color>
    {
        /// <summary>Red component.</summary>
        public float r;
        /// <summary>Green component.</summary>
        public float g;
        /// <summary>Blue component.</summary>
        public float b;
        /// <summary>Alpha (opacity) component.</summary>
        public float a;

        /// <summary>
        /// Builds a color from its components.
        /// </summary>
        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        /// <summary>
        /// Builds an opaque color.
        /// </summary>
        public Color(float r, float g, float b)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            a = 1f;
        }

        #region Named colors

        /// <summary>Solid red (1, 0, 0, 1).</summary>
        public static Color red
        {
            get { return new Color(1f, 0f, 0f, 1f); }
        }

        /// <summary>Solid green (0, 1, 0, 1).</summary>
        public static Color green
        {
            get { return new Color(0f, 1f, 0f, 1f); }
        }

        /// <summary>Solid blue (0, 0, 1, 1).</summary>
        public static Color blue
        {
            get { return new Color(0f, 0f, 1f, 1f); }
        }

        /// <summary>Solid white (1, 1, 1, 1).</summary>
        public static Color white
        {
            get { return new Color(1f, 1f, 1f, 1f); }
        }

        /// <summary>Solid black (0, 0, 0, 1).</summary>
        public static Color black
        {
            get { return new Color(0f, 0f, 0f, 1f); }
        }

        /// <summary>Yellow (1, 0.92, 0.016, 1), as Unity has it.</summary>
        public static Color yellow
        {
            get { return new Color(1f, 0.92156863f, 0.015686275f, 1f); }
        }

        /// <summary>Cyan (0, 1, 1, 1).</summary>
        public static Color cyan
        {
            get { return new Color(0f, 1f, 1f, 1f); }
        }

        /// <summary>Magenta (1, 0, 1, 1).</summary>
        public static Color magenta
        {
            get { return new Color(1f, 0f, 1f, 1f); }
        }

        #endregion

        /// <summary>
        /// Linear interpolation between two colors, t clamped to [0, 1].
        /// </summary>
        public static Color Lerp(Color a, Color b, float t)
        {
            t = Mathf.Clamp01(t);
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }

        #region Operators

        /// <summary>Adds two colors component-wise.</summary>
        public static Color operator +(Color a, Color b)
        {
            return new Color(a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a);
        }

        /// <summary>Subtracts two colors component-wise.</summary>
        public static Color operator -(Color a, Color b)
        {
            return new Color(a.r - b.r, a.g - b.g, a.b - b.b, a.a - b.a);
        }

        /// <summary>Multiplies two colors component-wise.</summary>
        public static Color operator *(Color a, Color b)
        {
            return new Color(a.r * b.r, a.g * b.g, a.b * b.b, a.a * b.a);
        }

        /// <summary>Multiplies every component by a number.</summary>
        public static Color operator *(Color a, float b)
        {
            return new Color(a.r * b, a.g * b, a.b * b, a.a * b);
        }

        /// <summary>Multiplies every component by a number.</summary>
        public static Color operator *(float b, Color a)
        {
            return new Color(a.r * b, a.g * b, a.b * b, a.a * b);
        }

        /// <summary>Divides every component by a number.</summary>
        public static Color operator /(Color a, float b)
        {
            return new Color(a.r / b, a.g / b, a.b / b, a.a / b);
        }

        /// <summary>True when the colors are approximately equal.</summary>
        public static bool operator ==(Color lhs, Color rhs)
        {
            float fDr = lhs.r - rhs.r;
            float fDg = lhs.g - rhs.g;
            float fDb = lhs.b - rhs.b;
            float fDa = lhs.a - rhs.a;
            return fDr * fDr + fDg * fDg + fDb * fDb + fDa * fDa < 9.99999944E-11f;
        }

        /// <summary>True when the colors are not approximately equal.</summary>
        public static bool operator !=(Color lhs, Color rhs)
        {
            return !(lhs == rhs);
        }

        #endregion

        /// <summary>Exact equality of the components.</summary>
        public bool Equals(Color other)
        {
            return r.Equals(other.r) && g.Equals(other.g) && b.Equals(other.b) && a.Equals(other.a);
        }

        /// <summary>Exact equality of the components.</summary>
        public override bool Equals(object other)
        {
            return other is Color && Equals((Color)other);
        }

        /// <summary>Hash of the components.</summary>
        public override int GetHashCode()
        {
            return r.GetHashCode() ^ (g.GetHashCode() << 2) ^ (b.GetHashCode() >> 2) ^ (a.GetHashCode() >> 1);
        }

        /// <summary>"RGBA(r, g, b, a)" with three decimals.</summary>
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
        }
    }
}

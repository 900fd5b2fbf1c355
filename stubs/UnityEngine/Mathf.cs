// Stand-in of Unity's Mathf and Random for the game's scripts, computed for real.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Common math functions on floats.
    /// </summary>
    public static class Mathf
    {
        #region Constants

        /// <summary>The number pi.</summary>
        public const float PI = (float)Math.PI;
        /// <summary>Positive infinity.</summary>
        public const float Infinity = float.PositiveInfinity;
        /// <summary>The smallest float above zero.</summary>
        public static readonly float Epsilon = float.Epsilon;
        /// <summary>Degrees to radians factor.</summary>
        public const float Deg2Rad = PI * 2f / 360f;
        /// <summary>Radians to degrees factor.</summary>
        public const float Rad2Deg = 1f / Deg2Rad;

        #endregion

        #region Basic functions

        /// <summary>Sine of an angle in radians.</summary>
        public static float Sin(float f)
        {
            return (float)Math.Sin(f);
        }

        /// <summary>Cosine of an angle in radians.</summary>
        public static float Cos(float f)
        {
            return (float)Math.Cos(f);
        }

        /// <summary>Square root.</summary>
        public static float Sqrt(float f)
        {
            return (float)Math.Sqrt(f);
        }

        /// <summary>f raised to the power p.</summary>
        public static float Pow(float f, float p)
        {
            return (float)Math.Pow(f, p);
        }

        /// <summary>Absolute value.</summary>
        public static float Abs(float f)
        {
            return Math.Abs(f);
        }

        /// <summary>Absolute value.</summary>
        public static int Abs(int value)
        {
            return Math.Abs(value);
        }

        /// <summary>The smaller of two values.</summary>
        public static float Min(float a, float b)
        {
            return a < b ? a : b;
        }

        /// <summary>The smaller of two values.</summary>
        public static int Min(int a, int b)
        {
            return a < b ? a : b;
        }

        /// <summary>The smallest of the values (0 when there are none).</summary>
        public static float Min(params float[] values)
        {
            if (values.Length == 0)
            {
                return 0f;
            }
            float fMin = values[0];
            for (int i = 1; i < values.Length; i++)
            {
                if (values[i] < fMin)
                {
                    fMin = values[i];
                }
            }
            return fMin;
        }

        /// <summary>The larger of two values.</summary>
        public static float Max(float a, float b)
        {
            return a > b ? a : b;
        }

        /// <summary>The larger of two values.</summary>
        public static int Max(int a, int b)
        {
            return a > b ? a : b;
        }

        /// <summary>The largest of the values (0 when there are none).</summary>
        public static float Max(params float[] values)
        {
            if (values.Length == 0)
            {
                return 0f;
            }
            float fMax = values[0];
            for (int i = 1; i < values.Length; i++)
            {
                if (values[i] > fMax)
                {
                    fMax = values[i];
                }
            }
            return fMax;
        }

        /// <summary>1 when f is positive or zero, -1 when negative.</summary>
        public static float Sign(float f)
        {
            return f >= 0f ? 1f : -1f;
        }

        /// <summary>f rounded to the nearest integer (halves to even).</summary>
        public static float Round(float f)
        {
            return (float)Math.Round(f);
        }

        /// <summary>f rounded to the nearest integer (halves to even).</summary>
        public static int RoundToInt(float f)
        {
            return (int)Math.Round(f);
        }

        /// <summary>True when two floats are within a tiny relative distance.</summary>
        public static bool Approximately(float a, float b)
        {
            return Math.Abs(b - a) < Math.Max(0.000001f * Math.Max(Math.Abs(a), Math.Abs(b)), Epsilon * 8f);
        }

        #endregion

        #region Clamping and interpolation

        /// <summary>value held between min and max.</summary>
        public static float Clamp(float value, float min, float max)
        {
            if (value < min)
            {
                value = min;
            }
            else if (value > max)
            {
                value = max;
            }
            return value;
        }

        /// <summary>value held between min and max.</summary>
        public static int Clamp(int value, int min, int max)
        {
            if (value < min)
            {
                value = min;
            }
            else if (value > max)
            {
                value = max;
            }
            return value;
        }

        /// <summary>value held between 0 and 1.</summary>
        public static float Clamp01(float value)
        {
            if (value < 0f)
            {
                return 0f;
            }
            if (value > 1f)
            {
                return 1f;
            }
            return value;
        }

        /// <summary>Linear interpolation from a to b, t clamped to [0, 1].</summary>
        public static float Lerp(float a, float b, float t)
        {
            return a + (b - a) * Clamp01(t);
        }

        /// <summary>Where value lies between a and b, as a ratio in [0, 1] (0 when a equals b).</summary>
        public static float InverseLerp(float a, float b, float value)
        {
            if (a != b)
            {
                return Clamp01((value - a) / (b - a));
            }
            return 0f;
        }

        /// <summary>t wrapped into [0, length).</summary>
        public static float Repeat(float t, float length)
        {
            return Clamp(t - (float)Math.Floor(t / length) * length, 0f, length);
        }

        /// <summary>t bounced back and forth between 0 and length.</summary>
        public static float PingPong(float t, float length)
        {
            t = Repeat(t, length * 2f);
            return length - Math.Abs(t - length);
        }

        /// <summary>
        /// Moves towards a target with a critically damped spring, over Time.deltaTime.
        /// </summary>
        public static float SmoothDamp(float current, float target, ref float currentVelocity, float smoothTime)
        {
            return SmoothDamp(current, target, ref currentVelocity, smoothTime, Infinity, Time.deltaTime);
        }

        /// <summary>
        /// Moves towards a target with a critically damped spring, with a top speed, over Time.deltaTime.
        /// </summary>
        public static float SmoothDamp(float current, float target, ref float currentVelocity, float smoothTime, float maxSpeed)
        {
            return SmoothDamp(current, target, ref currentVelocity, smoothTime, maxSpeed, Time.deltaTime);
        }

        /// <summary>
        /// Moves towards a target with a critically damped spring (Unity's formula).
        /// </summary>
        public static float SmoothDamp(float current, float target, ref float currentVelocity, float smoothTime, float maxSpeed, float deltaTime)
        {
            smoothTime = Max(0.0001f, smoothTime);
            float fOmega = 2f / smoothTime;
            float fX = fOmega * deltaTime;
            float fExp = 1f / (1f + fX + 0.48f * fX * fX + 0.235f * fX * fX * fX);
            float fChange = current - target;
            float fOriginalTo = target;

            // Clamp the change to the top speed.
            float fMaxChange = maxSpeed * smoothTime;
            fChange = Clamp(fChange, -fMaxChange, fMaxChange);
            target = current - fChange;

            float fTemp = (currentVelocity + fOmega * fChange) * deltaTime;
            currentVelocity = (currentVelocity - fOmega * fTemp) * fExp;
            float fOutput = target + (fChange + fTemp) * fExp;

            // Do not overshoot.
            if (fOriginalTo - current > 0f == fOutput > fOriginalTo)
            {
                fOutput = fOriginalTo;
                currentVelocity = (fOutput - fOriginalTo) / deltaTime;
            }
            return fOutput;
        }

        #endregion
    }

    /// <summary>
    /// Random numbers, from one generator shared by the whole game.
    /// </summary>
    public static class Random
    {
        private static System.Random ms_oGenerator = new System.Random();

        /// <summary>
        /// A random float in [0, 1].
        /// </summary>
        public static float value
        {
            get { return (float)ms_oGenerator.NextDouble(); }
        }

        /// <summary>
        /// A random float in [minInclusive, maxInclusive].
        /// </summary>
        public static float Range(float minInclusive, float maxInclusive)
        {
            return minInclusive + (maxInclusive - minInclusive) * value;
        }

        /// <summary>
        /// A random int in [minInclusive, maxExclusive); minInclusive when both are equal.
        /// </summary>
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive < maxExclusive)
            {
                return ms_oGenerator.Next(minInclusive, maxExclusive);
            }
            if (minInclusive == maxExclusive)
            {
                return minInclusive;
            }
            // Reversed bounds: a value in (maxExclusive, minInclusive].
            return maxExclusive + 1 + ms_oGenerator.Next(minInclusive - maxExclusive);
        }
    }
}

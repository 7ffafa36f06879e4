/*
 * Clamps and rounds numbers. The ByAbs rounding modes round the magnitude and then restore the
 * sign, so their results mirror around zero.
 */
using System;

namespace Utility
{
    public static class NumberEX
    {
        /// <summary>
        /// A null bound leaves that side open.
        /// </summary>
        public static double Clamp(this double value, double? min, double? max)
        {
            // Min is checked first, so when min > max the result is max: value 5 with min 10 and
            // max 3 gives 10, then 3.
            if (min.HasValue && value < min.Value) value = min.Value;
            if (max.HasValue && value > max.Value) value = max.Value;
            return value;
        }

        /// <summary>
        /// The value limited to the range from min to max.
        /// </summary>
        public static float Clamp(this float value, float min, float max)
        {
            return value < min ? min : value > max ? max : value;
        }

        public static float Clamp(this float value, float min, float max, ClampTypes clampType)
        {
            var clamped = value.Clamp(min, max);
            // Clamped01 maps the clamped value into 0 to 1: value 7 in the range 5 to 10 gives (7
            // - 5) / 5 = 0.4.
            return clampType == ClampTypes.Clamped01 ? (clamped - min) / (max - min) : clamped;
        }

        /// <summary>
        /// The value, or min when it is smaller.
        /// </summary>
        public static int Clamp(this int value, int min)
        {
            return Math.Max(value, min);
        }

        public static int Clamp(this int value, int min, int max)
        {
            // When min > max, max wins.
            return Math.Min(Math.Max(value, min), max);
        }

        public static float NonNegative(this float value)
        {
            return Math.Max(value, 0);
        }

        public static double Round(this double value, RoundTypes roundType)
        {
            var sign = Math.Sign(value);
            var abs = Math.Abs(value);
            switch (roundType)
            {
                // Adding a half and flooring sends halves upward: 2.5 gives 3, and -2.5 gives -2.
                case RoundTypes.Round: return Math.Floor(value + 0.5);
                // Halves move away from zero: -2.5 gives -3. Zero stays 0, because Math.Sign(0) is
                // 0.
                case RoundTypes.ByAbs: return sign * Math.Floor(abs + 0.5);
                case RoundTypes.Ceil: return Math.Ceiling(value);
                // Rounds away from zero: -2.1 gives -3, where Ceil gives -2.
                case RoundTypes.CeilByAbs: return sign * Math.Ceiling(abs);
                case RoundTypes.Floor: return Math.Floor(value);
                // Truncates toward zero: -2.7 gives -2.
                case RoundTypes.FloorByAbs: return sign * Math.Floor(abs);
                // Any other mode leaves the value unrounded.
                default: return value;
            }
        }
    }
}

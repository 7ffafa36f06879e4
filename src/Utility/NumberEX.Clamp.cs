using System;

namespace Utility
{
    public static partial class NumberEX
    {
        /// <summary>
        /// The value, or min when it is smaller.
        /// </summary>
        public static int Clamp(this int value, int min)
        {
            return Math.Max(value, min);
        }

        public static int Clamp(this int value, int min, int max)
        {
            return Math.Min(Math.Max(value, min), max);
        }

        public static float Clamp(this float value, float min, float max, ClampTypes clampType)
        {
            var clamped = value.Clamp(min, max);
            return clampType == ClampTypes.Clamped01 ? (clamped - min) / (max - min) : clamped;
        }

        public static float NonNegative(this float value)
        {
            return Math.Max(value, 0);
        }
    }
}

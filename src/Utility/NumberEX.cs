using System;

namespace Utility
{
    public static partial class NumberEX
    {
        /// <summary>
        /// A null bound leaves that side open.
        /// </summary>
        public static double Clamp(this double value, double? min, double? max)
        {
            if (min.HasValue && value < min.Value) value = min.Value;
            if (max.HasValue && value > max.Value) value = max.Value;
            return value;
        }

        public static double Round(this double value, RoundTypes roundType)
        {
            var sign = Math.Sign(value);
            var abs = Math.Abs(value);
            switch (roundType)
            {
                case RoundTypes.Round: return Math.Floor(value + 0.5);
                case RoundTypes.ByAbs: return sign * Math.Floor(abs + 0.5);
                case RoundTypes.Ceil: return Math.Ceiling(value);
                case RoundTypes.CeilByAbs: return sign * Math.Ceiling(abs);
                case RoundTypes.Floor: return Math.Floor(value);
                case RoundTypes.FloorByAbs: return sign * Math.Floor(abs);
                default: return value;
            }
        }
    }
}

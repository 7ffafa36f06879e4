namespace Utility
{
    public static partial class NumberEX
    {
        /// <summary>
        /// The value limited to the range from min to max.
        /// </summary>
        public static float Clamp(this float value, float min, float max)
        {
            return value < min ? min : value > max ? max : value;
        }
    }
}

namespace Utility
{
    /// <summary>
    /// What NumberEX.Clamp gives for a value and a range.
    /// </summary>
    public enum ClampTypes
    {
        /// <summary>
        /// The value kept within the range: a bound when it lies outside.
        /// </summary>
        Outer,
        /// <summary>
        /// Where the kept value lies in the range, from 0 at min to 1 at max.
        /// </summary>
        Clamped01,
    }
}

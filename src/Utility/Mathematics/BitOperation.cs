namespace Utility.Mathematics
{
    public static class BitOperation
    {
        /// <summary>
        /// Rotates the bits [start, start + length) of value left by shift, wrapping the top bits
        /// of that range round to its bottom; bits outside the range stay as they are.
        /// </summary>
        public static int RotateLeft(int value, int start, int length, int shift)
        {
            uint low = (uint)((1L << length) - 1);
            uint bits = ((uint)value >> start) & low;
            shift = (shift % length + length) % length;
            bits = ((bits << shift) | (bits >> (length - shift))) & low;
            return (int)(((uint)value & ~(low << start)) | (bits << start));
        }
    }
}

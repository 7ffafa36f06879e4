namespace Utility.Random
{
    public interface IRandomSource
    {
        /// <summary>
        /// A whole number from min to max, both included.
        /// </summary>
        int GetInt(int min, int max);

        /// <summary>
        /// A number from 0 (included) to 1 (excluded).
        /// </summary>
        double GetDouble();
    }
}

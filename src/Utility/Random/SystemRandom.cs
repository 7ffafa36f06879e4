/*
 * Wraps one System.Random behind IRandomSource, with a shared unseeded instance in Inst. Each draw
 * locks that System.Random, so threads sharing one source never step it at once.
 */
namespace Utility.Random
{
    /// <summary>
    /// A random source on System.Random; seeded for repeatable runs.
    /// </summary>
    public class SystemRandom : IRandomSource
    {
        public static SystemRandom Inst { get; } = new SystemRandom();

        private readonly System.Random m_random;

        public SystemRandom()
        {
            m_random = new System.Random();
        }

        public SystemRandom(int seed)
        {
            m_random = new System.Random(seed);
        }

        public int GetInt(int min, int max)
        {
            lock (m_random)
            {
                // Next excludes its upper bound, so passing max + 1 lets max itself be drawn.
                return m_random.Next(min, max + 1);
            }
        }

        public double GetDouble()
        {
            lock (m_random)
            {
                return m_random.NextDouble();
            }
        }
    }
}

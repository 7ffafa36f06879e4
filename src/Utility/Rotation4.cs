using Utility.Random;

namespace Utility
{
    /// <summary>
    /// A turn by a whole number of quarter turns, counterclockwise, kept as 0..3. One quarter turn
    /// moves each of SquareGridCoord.Neighbors8 two places on. default is no turn.
    /// </summary>
    public readonly struct Rotation4
    {
        public int DirCode { get; }

        /// <summary>
        /// Any count wraps into 0..3, so 4 gives 0 and -1 gives 3.
        /// </summary>
        public Rotation4(int dirCode)
        {
            DirCode = (dirCode % 4 + 4) % 4;
        }

        public static Rotation4 operator +(Rotation4 a, Rotation4 b)
        {
            return new Rotation4(a.DirCode + b.DirCode);
        }

        public static Rotation4 operator -(Rotation4 a)
        {
            return new Rotation4(-a.DirCode);
        }

        /// <summary>
        /// A random multiple of step, each reachable turn as likely; a step of 0 gives no turn.
        /// </summary>
        public static Rotation4 Random(Rotation4 step, IRandomSource rnd)
        {
            return new Rotation4(step.DirCode * rnd.GetInt(0, 3));
        }
    }
}

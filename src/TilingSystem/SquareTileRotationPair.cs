/*
 * Pairs a tile object with the quarter-turn rotation applied to it, and a tuple of the two
 * converts to it implicitly.
 */
namespace Utility.GameSystem.TilingSystem
{
    public struct SquareTileRotationPair<T>
    {
        public T obj;
        public Rotation4 rotation;
        public SquareTileRotationPair(T obj, Rotation4 rotation)
        {
            this.obj = obj;
            this.rotation = rotation;
        }
        public static implicit operator SquareTileRotationPair<T>((T, Rotation4) tuple)
        {
            return new SquareTileRotationPair<T>(tuple.Item1, tuple.Item2);
        }
    }
}

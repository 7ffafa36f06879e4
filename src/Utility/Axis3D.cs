/*
 * Names one of the three axes of 3D space: X, Y or Z.
 */
namespace Utility
{
    public enum Axis3D
    {
        X,
        Y,
        Z,
    }
}

/*
 * Declares a parameterless Reset for implementing types.
 */
namespace Utility
{
    public interface IReset
    {
        void Reset();
    }
}

/*
 * A yes-or-no test on one item; contravariant, so base-type filters fit.
 */
namespace Utility.FilterSystem
{
    public interface IFilter<in T>
    {
        bool Match(T item);
    }
}

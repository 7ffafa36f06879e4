using System.Collections.Generic;
using System.Linq;

namespace Utility
{
    public interface IValidatable
    {
        bool IsValid();
    }

    public static class ValidatableEX
    {
        /// <summary>
        /// False for null, so an unset item counts as invalid.
        /// </summary>
        public static bool Validate(this IValidatable item)
        {
            return item != null && item.IsValid();
        }

        /// <summary>
        /// True when the collection exists and every item in it is valid.
        /// </summary>
        public static bool ValidateItems<T>(this IEnumerable<T> items) where T : IValidatable
        {
            return items != null && items.All(item => item != null && item.IsValid());
        }
    }
}

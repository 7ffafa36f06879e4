using System;
using System.Collections.Generic;

namespace Utility.Extensions
{
    public static class EnumerableEX
    {
        /// <summary>
        /// The first item; throws when there is none.
        /// </summary>
        public static T First<T>(this IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                return item;
            }

            throw new InvalidOperationException("The sequence is empty");
        }
    }
}

using System;
using Utility.DataSystem;

namespace Utility.DataStructure.SmartCollection
{
    public abstract partial class BaseSmartCollection<T>
    {
        /// <summary>
        /// Groups by the value behind each item's port. Like GroupBy, the key is read when the view
        /// is read, so a changed port value moves the item to its new group at once.
        /// </summary>
        protected Grouped<TKey> GroupByData<TKey>(Func<T, DataPort<TKey>> getPort)
        {
            return GroupBy(item => getPort(item).Value);
        }

        /// <summary>
        /// Groups by a plain key together with the value behind a port.
        /// </summary>
        protected Grouped<(TKey1, TKey2)> GroupByKeyData<TKey1, TKey2>(Func<T, TKey1> getKey,
            Func<T, DataPort<TKey2>> getPort)
        {
            return GroupBy(item => (getKey(item), getPort(item).Value));
        }
    }
}

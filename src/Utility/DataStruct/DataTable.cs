using System.Collections.Generic;

namespace Utility.DataStruct
{
    /// <summary>
    /// Data by name, such as the variables of an expression; a missing name reads as Null.
    /// </summary>
    public class DataTable : IDataTable
    {
        private readonly Dictionary<string, Data> m_dict = new Dictionary<string, Data>();

        public Data this[string key]
        {
            get => m_dict.TryGetValue(key, out var data) ? data : Data.Null;
            set => m_dict[key] = value;
        }

        public bool TryGetValue(string key, out Data value)
        {
            value = Data.Null;
            return key != null && m_dict.TryGetValue(key, out value);
        }

        public bool Remove(string key) => m_dict.Remove(key);

        public void Clear() => m_dict.Clear();
    }
}

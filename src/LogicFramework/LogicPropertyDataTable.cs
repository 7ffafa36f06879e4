/*
 * Stores Data values keyed by a property name and a component name, and serializes only that
 * table, under "dataTable". As a logic component it answers a query for a property by offering
 * every component value stored for it, while returning false from OnEvent and OnAction and adding
 * no child components. Combine merges a new value into an existing one with the property-component
 * setting's combiner, where Set simply overwrites.
 */
using Utility.DataStruct;
using Utility.DataStructure;
using Utility.GameSystem.LogicFramework.Internal;
using Newtonsoft.Json;

namespace Utility.GameSystem.LogicFramework
{
    [JsonObject(MemberSerialization.OptIn)]
    public class LogicPropertyDataTable : ILogicComponent
    {
        [JsonProperty("dataTable")]
        private Dictionary<string, string, Data> m_dict = new Dictionary<string, string, Data>();

        public void Set(string property, string component, Data data)
        {
            m_dict[property, component] = data;
        }
        public void Set(LogicPropertyComponent key, Data data)
        {
            Set(key.PropertyKey, key.ComponentKey, data);
        }

        /// <summary>
        /// With no stored value, or no registered setting for the pair, the new value is stored as
        /// is; otherwise DataCombiner gets the current value first and the new one second. For
        /// example, with a combiner that sums, stored 2 and incoming 3 become 5.
        /// </summary>
        public void Combine(string property, string component, Data data)
        {
            if (m_dict.ContainsKey(property, component))
            {
                var settings = LogicSettingCenter.GetPropertyComponent(property, component, false);
                if (settings is null)
                {
                    Set(property, component, data);
                    return;
                }

                var combiner = settings.DataCombiner;

                var cur = Get(property, component);
                var arg = data;
                var combined = combiner(cur, arg);
                m_dict[property, component] = combined;
            }
            else
            {
                Set(property, component, data);
            }
        }
        public void Combine(LogicPropertyComponent key, Data data)
        {
            Combine(key.PropertyKey, key.ComponentKey, data);
        }

        public Data Get(string property, string component)
        {
            if (!m_dict.TryGetValue(property, component, out var ret))
            {
                // A missing pair reads as Data.Null, so use Contains to tell a missing entry from
                // one stored as Data.Null.
                return Data.Null;
            }
            return ret;
        }
        public Data Get(LogicPropertyComponent key)
        {
            return Get(key.PropertyKey, key.ComponentKey);
        }

        public bool Contains(string property, string component)
        {
            return m_dict.ContainsKey(property, component);
        }
        public bool Contains(LogicPropertyComponent key)
        {
            return Contains(key.PropertyKey, key.ComponentKey);
        }

        public void Remove(string property, string component)
        {
            m_dict.Remove(property, component);
        }
        public void Remove(LogicPropertyComponent key)
        {
            Remove(key.PropertyKey, key.ComponentKey);
        }

        public void Clear()
        {
            m_dict.Clear();
        }

        /// <summary>
        /// Offers every stored component of the queried property. The result is always true: the
        /// entity caches the components that answer a key, and the table may gain entries later.
        /// </summary>
        bool ILogicComponent.OnQuery(OnQueryContext context)
        {
            // A lookup by the query key alone yields the inner component-to-Data map for that
            // property.
            if (m_dict.TryGetValue(context.Key, out var dict))
            {
                foreach (var kv in dict)
                {
                    // Each value goes through context.TryAdd, which may rewrite or reject it; a
                    // rejection does not stop the loop.
                    context.TryAdd(kv.Key, kv.Value);
                }
            }
            return true;
        }

        bool ILogicComponent.OnEvent(OnEventContext context)
        {
            return false;
        }

        bool ILogicComponent.OnAction(OnActionContext context)
        {
            return false;
        }

        void ILogicComponent.OnCollectComponents(OnCollectComponentContext context)
        {
        }
    }
}

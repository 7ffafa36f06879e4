/*
 * Pooled query that works out the value of one component of a property for an invoker.
 * Contributions arrive through TryAddData and are kept per atomic component in a
 * ComponentDataPack. GetComponentData computes an atomic component by folding its pack into the
 * base value, and a composite one by calling the component's combiner with this query. It then
 * passes numbers through ProcessNumber and memoizes the result. GetData starts this chain from the
 * target component. Every TryAddData call must come before the first read of a component, since a
 * memoized value is never recomputed.
 */
using System;
using System.Collections.Generic;
using Utility.DataStruct;
using Utility.PoolSystem;
using Utility.SettingSystem;
using Utility.TextSystem.UnityRichText;

namespace Utility.GameSystem.LogicFramework.Internal
{
    public class LogicQueryOperation : LogicOperation
    {
        /// <summary>
        /// Pooled accumulator for the raw values sent to a single atomic component of the owning
        /// query.
        /// </summary>
        private class ComponentDataPack
        {
            private static readonly FastPool<ComponentDataPack> Pool = new() {};

            private readonly List<Data> m_rawDataList = new();

            private LogicQueryOperation                m_query;
            private LogicPropertyComponentSetting m_component;

            private Data.Types m_receivedDataType;


            private Data m_resultData;
            private bool m_resultCached;

            public static ComponentDataPack Spawn(LogicQueryOperation query, string component)
            {
                var c = Pool.Spawn();
                c.m_query = query;
                c.m_component = query.PropertySetting.GetComponentSetting(component);
                c.m_receivedDataType = c.m_component.DataType;
                return c;
            }

            public void Despawn()
            {
                Clear();
                Pool.Despawn(this);
            }

            private void Clear()
            {
                m_query = null;
                m_component = null;
                m_receivedDataType = Data.Types.Null;
                m_rawDataList.Clear();
                m_resultData = default;
                m_resultCached = false;
            }

            /// <summary>
            /// Null data is dropped. Other data must match the component's data type exactly, and a
            /// component whose type is Null accepts no data at all.
            /// </summary>
            public void AddData(Data data)
            {
                if (data.IsNull) return;
                if (data.DataType == m_receivedDataType)
                {
                    m_rawDataList.Add(data);
                    return;
                }

                if (m_receivedDataType == Data.Types.Null)
                    throw m_query.NewException("Refuse data of component type: " + m_component.Key);
                throw m_query.NewException($"DataType mismatched, required [{m_component.DataType}] but is [{data.DataType}]");
            }

            public Data GetData()
            {
                if (!m_resultCached)
                {
                    // Folds the raw values in arrival order, starting from the base value; with
                    // base 0, values 2 and 3 and a summing combiner, this gives 5.
                    m_resultData = m_component.BaseValue;
                    var combiner = m_component.DataCombiner;
                    for (int i = 0; i < m_rawDataList.Count; i++)
                        m_resultData = combiner(m_resultData, m_rawDataList[i]);
                }

                return m_resultData;
            }
        }


        /// <summary>
        /// Maps a component to its pack, or to null when the target does not use that component, so
        /// later contributions to it are refused without checking again.
        /// </summary>
        private readonly Dictionary<string, ComponentDataPack> m_dict     = new();
        private readonly Dictionary<string, Data>              m_dataDict = new();


        public override Types Type => Types.Query;


        /// <summary>
        /// Built from the property key and the component, so two queries of the same property but
        /// different components cache separately.
        /// </summary>
        private string m_cacheKey;
        public override string CacheKey => m_cacheKey;


        public LogicPropertyComponent PropertyComponent { get; private set; }


        public string              ComponentKey        => PropertyComponent.ComponentKey;
        public LogicPropertySetting            PropertySetting      => (LogicPropertySetting)FieldSetting;
        public LogicPropertyComponentSetting TargetComponentSetting { get; private set; }

        private static readonly FastPool<LogicQueryOperation> Pool = new() {};

        public static LogicQueryOperation Spawn(ILogicEntity invoker, LogicPropertySetting propertySetting, string component)
        {
            var operation = Pool.Spawn();
            operation.Init(invoker, propertySetting);
            operation.PropertyComponent = new(propertySetting.Key, component);
            operation.m_cacheKey = operation.PropertyComponent.GetFullKey();
            operation.TargetComponentSetting = propertySetting.GetComponentSetting(component);

            return operation;
        }

        public override void Despawn()
        {
            Pool.Despawn(this);
        }

        protected override void OnDespawn(PoolEventContext context)
        {
            base.OnDespawn(context);
            m_cacheKey = null;
            PropertyComponent = default;
            TargetComponentSetting = null;
            ClearComponentDataDict();
        }


        public Data GetData()
        {
            return GetComponentData(ComponentKey);
        }


        public bool RequireComponent(string component)
        {
            return TargetComponentSetting.AtomicComponents.Contains(component);
        }

        /// <summary>
        /// Packs go back to their pool before the maps are emptied; null entries are skipped.
        /// </summary>
        private void ClearComponentDataDict()
        {
            foreach (var data in m_dict.Values)
                data?.Despawn();
            m_dict.Clear();
            m_dataDict.Clear();
        }

        public Data GetComponentData(string component)
        {
            if (!m_dataDict.TryGetValue(component, out var data))
            {
                data = Data.Null;
                var componentSetting = PropertySetting.GetComponentSetting(component);
                // An atomic component that received no contributions falls back to its base value.
                if (componentSetting.IsAtomic)
                {
                    data = m_dict.TryGetValue(component, out var pack) ? pack.GetData() : componentSetting.BaseValue;
                }
                else
                {
                    // The combiner receives this query and may read other components through
                    // GetComponentData, which reuses their memoized values.
                    data = componentSetting.ComponentCombiner(this);
                }

                // Only numeric results go through ProcessNumber; the log records the value before
                // and after.
                if (data.DataType == Data.Types.Number)
                {
                    var originalData = data;
                    data = componentSetting.ProcessNumber(data);
                    LogNode?.Footer.AppendLine($"{component.Bold()}: {originalData} => {data}");
                }
                else
                {
                    LogNode?.Footer.AppendLine($"{component.Bold()}: {data}");
                }

                m_dataDict[component] = data;
            }


            return data;
        }

        /// <summary>
        /// Returns false when the target component does not use this component; a type mismatch
        /// throws from AddData instead.
        /// </summary>
        public bool TryAddData(string component, Data data)
        {
            if (!m_dict.TryGetValue(component, out var pack))
            {
                if (TargetComponentSetting.AtomicComponents.Contains(component))
                    pack = ComponentDataPack.Spawn(this, component);
                m_dict[component] = pack;
            }

            if (pack != null)
            {
                pack.AddData(data);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Prefixes the message with the query's property component so that errors name the query
        /// they came from.
        /// </summary>
        private Exception NewException(string message) => new("[Query: " + ToString() + "]" + message);

        public override string ToString() => PropertyComponent.ToString();
    }
}

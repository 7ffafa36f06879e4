/*
 * Mutable definition of one property component, built by LogicPropertySettingObject and read by
 * LogicPropertyComponentSetting. A component is either atomic, holding a data combiner and a base
 * value, or a container with a component combiner. For a container, subComponents and
 * atomicComponents list the keys it covers. Setters return this for chaining.
 */
using System;
using System.Collections.Generic;

using Utility.DataStruct;
using Utility.SettingSystem;


namespace Utility.GameSystem.LogicFramework.Internal
{
    //
    // Summary:
    //     属性分量设定数据对象
    public class LogicPropertyComponentSettingObject : SettingObject<LogicPropertyComponentSetting>
    {
        //
        // Summary:
        //     所属属性
        public LogicPropertySettingObject property;

        //
        // Summary:
        //     数据类型
        public Data.Types dataType;
        //
        // Summary:
        //     数据类型实际类型
        public Type underLyingType;
        //
        // Summary:
        //     数据聚合器
        public DataCombiner dataCombiner;
        //
        // Summary:
        //     分量聚合器
        public ComponentCombiner componentCombiner;

        //
        // Summary:
        //     基值
        public Data baseValue = Data.Null;

        //
        // Summary:
        //     子分量
        public HashSet<string> subComponents = new HashSet<string>();
        //
        // Summary:
        //     算子分量
        public HashSet<string> atomicComponents = new HashSet<string>();

        //
        // Summary:
        //     是否为算子
        public bool IsAtomic => componentCombiner == null;
        /// <summary>
        /// Optional bounds used by ProcessNumber; both stay null until SetRange is called.
        /// </summary>
        public double? min;
        public double? max;
        public RoundTypes roundType;

        public LogicPropertyComponentSettingObject(string key) : base(key)
        {
        }

        //
        // Summary:
        //     复制设定
        public LogicPropertyComponentSettingObject Copy(LogicPropertyComponentSettingObject source)
        {
            // Copies the show name, types, combiners and base value; property, the key sets, min,
            // max and roundType are left as they are.
            ShowName = source.ShowName;

            dataType = source.dataType;
            underLyingType = source.underLyingType;
            dataCombiner = source.dataCombiner;
            baseValue = source.baseValue;

            componentCombiner = source.componentCombiner;

            return this;
        }

        //
        // Summary:
        //     设置属性分量的显示名
        public LogicPropertyComponentSettingObject SetShowName(string showName)
        {
            ShowName = showName;
            return this;
        }

        //
        // Summary:
        //     添加子分量
        public LogicPropertyComponentSettingObject AddSubComponents(params LogicPropertyComponentSettingObject[] components)
        {
            // Each added component's own key sets are merged in, so the result is flattened. If B
            // is atomic and C contains B, adding C to A puts C and B in A.subComponents and B in
            // A.atomicComponents. Contents are copied at call time, so inner components must be
            // complete before they are added. Null entries are skipped and the sets drop
            // duplicates.
            foreach (var c in components)
            {
                if (c == null) continue;
                subComponents.Add(c.Key);
                subComponents.AddRangeOrNull(c.subComponents);
                atomicComponents.AddRangeOrNull(c.atomicComponents);
            }
            return this;
        }

        public LogicPropertyComponentSettingObject SetRange(double? min,double? max)
        {
            this.min = min;
            this.max = max;
            return this;
        }

        public LogicPropertyComponentSettingObject SetRoundType(RoundTypes roundType)
        {
            this.roundType = roundType;
            return this;
        }
    }
}

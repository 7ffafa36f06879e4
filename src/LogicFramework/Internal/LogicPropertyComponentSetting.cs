/*
 * Runtime view of one component of a property. Scalar values forward to the
 * LogicPropertyComponentSettingObject. OnInit resolves the owning property setting and turns the
 * component key sets into component settings through it. A component is atomic when it has no
 * component combiner. ProcessNumber applies the component's range and rounding to a numeric value.
 */
using System;
using System.Linq;

using Utility.DataStruct;
using Utility.DataStructure;
using Utility.GameSystem.LogicFramework;
using Utility.SettingSystem;


namespace Utility.GameSystem.LogicFramework.Internal
{
    //
    // Summary:
    //     属性分量设定
    public class LogicPropertyComponentSetting : Setting<LogicPropertyComponentSettingObject>
    {
        //
        // Summary:
        //     所属属性设定
        public LogicPropertySetting PropertySetting { get; private set; }
        //
        // Summary:
        //     数据类型
        public Data.Types DataType => SettingObject.dataType;
        //
        // Summary:
        //     数据类型实际类型
        public Type UnderLyingType => SettingObject.underLyingType;
        //
        // Summary:
        //     数据聚合器
        public DataCombiner DataCombiner => SettingObject.dataCombiner ?? DataCombinerCenter.Get("Override");
        //
        // Summary:
        //     分量聚合器
        public ComponentCombiner ComponentCombiner => SettingObject.componentCombiner;

        //
        // Summary:
        //     基值
        public Data BaseValue => SettingObject.baseValue;

        //
        // Summary:
        //     子属性
        public ReadOnlySet<string> SubComponents { get; private set; }
        //
        // Summary:
        //     子属性设定
        public ReadOnlySet<LogicPropertyComponentSetting> SubComponentSettings { get; private set; }
        //
        // Summary:
        //     原子属性
        public ReadOnlySet<string> AtomicComponents { get; private set; }
        //
        // Summary:
        //     原子属性设定
        public ReadOnlySet<LogicPropertyComponentSetting> AtomicComponentSettings { get; private set; }

        //
        // Summary:
        //     是否为原子
        public bool IsAtomic => ComponentCombiner == null;

        //
        // Summary:
        //     初始化
        protected override void OnInit()
        {
            base.OnInit();
            // The owning property's setting is fetched first because the following lines look up
            // components through it.
            PropertySetting = SettingObject.property.GetSetting();
            SubComponents = SettingObject.subComponents.ToReadOnly();
            // Each key is resolved through the property setting, so the keys gathered by
            // AddSubComponents and AddComponentSettingObject become component settings here.
            SubComponentSettings = SubComponents.Select(c => PropertySetting.GetComponentSetting(c)).ToReadOnlySet();
            AtomicComponents = SettingObject.atomicComponents.ToReadOnly();
            AtomicComponentSettings = AtomicComponents.Select(c => PropertySetting.GetComponentSetting(c)).ToReadOnlySet();
        }

        /// <summary>
        /// Converts to double, clamps to the min and max set by SetRange, rounds with roundType and
        /// casts back to Data; with a range of 0 to 100, 123.4 is clamped to 100 before rounding.
        /// </summary>
        public Data ProcessNumber(Data number)=> (Data)number.AsDouble().Clamp(SettingObject.min,SettingObject.max).Round(SettingObject.roundType);
    }
}

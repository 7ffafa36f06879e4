/*
 * Unlock settings. The settings asset stores unlock type, data key and comparison.
 * UnlockableSetting exposes them as read-only properties and derives the goal and whether data is
 * used from the type. The generic subclasses bind the concrete setting type and a typed settings
 * object.
 */
using System;
using Utility.DataStruct;
using Utility.GameSystem.LogicFramework;
using Utility.SettingSystem;
using UnityEngine;

namespace Utility.GameSystem.UnlockSystem
{
    [Serializable]
    public abstract class UnlockableSettingObject : SettingScriptableObject
    {
        /// <summary>
        /// New assets default to Manual.
        /// </summary>
        public UnlockableSetting.UnlockTypes unlockType = UnlockableSetting.UnlockTypes.Manual;
        public string unlockDataKey = null;
        public DataComparisonSetting comparisonSetting;

        /// <summary>
        /// The base reports no setting type; UnlockableSettingObject&lt;TSetting&gt; reports
        /// TSetting.
        /// </summary>
        public override Type SettingType => null;
        
    }

    public abstract class UnlockableSetting : LogicSetting<UnlockableSettingObject>
    {
        public enum UnlockTypes
        {
            [InspectorName("手动")]
            Manual,
            [InspectorName("基于数据")]
            ByData,
            [InspectorName("总是解锁")]
            AlwaysUnlock,
            [InspectorName("总是锁定")]
            AlwaysLock,
        }

        public UnlockTypes UnlockType => SettingObject.unlockType;
        public string UnlockDataKey => SettingObject.unlockDataKey;
        public DataComparisonSetting ComparisonSetting => SettingObject.comparisonSetting;
        /// <summary>
        /// The comparison's target applies only to ByData. For every other type the goal is the
        /// default Data.
        /// </summary>
        public Data UnlockDataGoal => UnlockType != UnlockTypes.ByData ? default : ComparisonSetting.compareTo;
        /// <summary>
        /// For types other than ByData, this tests the default Data's type.
        /// </summary>
        public bool UnlockGoalIsNumber => UnlockDataGoal.DataType == Data.Types.Number;
        /// <summary>
        /// Gates SetCurrentData, so only ByData items keep incoming values.
        /// </summary>
        public bool UseUnlockData => UnlockType == UnlockTypes.ByData;
        
    }
    public class UnlockableSettingObject<TSetting> : UnlockableSettingObject, ISettingObject<TSetting> where TSetting : UnlockableSetting, new()
    {
        
        public override Type SettingType => typeof(TSetting);
        
        /// <summary>
        /// Hides the base GetSetting and casts its result to TSetting.
        /// </summary>
        public new TSetting GetSetting(bool forceInit = false)
        {
            return (TSetting) base.GetSetting(forceInit);
        }
    }
    public class UnlockableSetting<TSettingObject> : UnlockableSetting where TSettingObject : UnlockableSettingObject
    {
        protected new TSettingObject SettingObject => (TSettingObject)base.SettingObject;
    }
}

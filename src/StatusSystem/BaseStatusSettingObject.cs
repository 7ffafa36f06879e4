/*
 * A serialized asset holds a status effect's order, type, layer rounding and merge rules, plus
 * nested stats and effector settings. The runtime BaseStatusSetting reads these through live
 * accessors, builds the nested settings in OnInit, registers them as components, and answers
 * status-type queries under its category. The generic subclasses bind concrete setting and asset
 * types together.
 */
using System;
using UnityEngine;
using Utility;
using Utility.GameSystem;
using Utility.GameSystem.LogicFramework;
using Utility.GameSystem.LogicFramework.Effector;
using Utility.SettingSystem;
using static Utility.DataStruct.Data;

namespace Utility.GameSystem.StatusSystem
{
    public abstract class BaseStatusSettingObject : SettingScriptableObject
    {
        public int order;

        public BaseStatusSetting.StatusTypes statusType;

        public RoundingType layerRoundingType = RoundingType.Round;

        /// <summary>
        /// Fields without an initialiser take the enum's first member, so source-id, lifetime,
        /// layer and value merges all start as Discard.
        /// </summary>
        public BaseStatusSetting.StatusMergeTypes statusMergeType = BaseStatusSetting.StatusMergeTypes.AlwaysDiscard;

        public BaseStatusSetting.DifferentSourceMergeTypes differentSourceMergeType = BaseStatusSetting.DifferentSourceMergeTypes.Distinct;

        public BaseStatusSetting.SourceIdMergeTypes sourceIdMergeType;

        public BaseStatusSetting.ValueMergeTypes lifeTimeMergeType;

        public BaseStatusSetting.ValueMergeTypes layerMergeType;

        public BaseStatusSetting.ValueMergeTypes valueMergeType_0;

        public BaseStatusSetting.ValueMergeTypes valueMergeType_1;

        public BaseStatusSetting.ValueMergeTypes valueMergeType_2;

        public BaseStatusSetting.ValueMergeTypes valueMergeType_3;


        /// <summary>
        /// The nested objects are created inline, so a new asset never has null stats or effector.
        /// IsValid needs both to be valid.
        /// </summary>
        public LogicPropertyDataTableSettingObject stats = new();

        public LogicEffectorSettingObject effector = new();

        public override bool IsValid()
        {
            return stats.IsValid() && effector.IsValid();
        }
    }


    public abstract class BaseStatusSetting : LogicSetting
    {
        protected abstract string CategoryKey { get; }

        /// <summary>
        /// Every accessor below reads the asset on each call, so edits to the asset show up at
        /// once. The cast throws if the bound asset is not a BaseStatusSettingObject.
        /// </summary>
        private new BaseStatusSettingObject Obj => (BaseStatusSettingObject)SettingObject;


        public int Order => Obj.order;
        public StatusTypes StatusType => Obj.statusType;
        public RoundingType LayerRoundingType => Obj.layerRoundingType;
        public StatusMergeTypes StatusMergeType => Obj.statusMergeType;
        public DifferentSourceMergeTypes DifferentSourceMergeType => Obj.differentSourceMergeType;
        public SourceIdMergeTypes SourceIdMergeType => Obj.sourceIdMergeType;
        public ValueMergeTypes LifeTimeMergeType => Obj.lifeTimeMergeType;
        public ValueMergeTypes LayerMergeType => Obj.layerMergeType;
        public ValueMergeTypes ValueMergeType_0 => Obj.valueMergeType_0;
        public ValueMergeTypes ValueMergeType_1 => Obj.valueMergeType_1;
        public ValueMergeTypes ValueMergeType_2 => Obj.valueMergeType_2;
        public ValueMergeTypes ValueMergeType_3 => Obj.valueMergeType_3;


        public LogicPropertyDataTableSetting Stats { get; private set; }
        public LogicEffectorSetting Effector { get; private set; }

        protected override void OnInit()
        {
            base.OnInit();

            // Stats and Effector stay null until OnInit has run.
            Stats = Obj.stats.GetSetting(true);
            Effector = Obj.effector.GetSetting(true);
        }
        protected override void OnCollectComponents(OnCollectComponentContext context)
        {
            base.OnCollectComponents(context);

            // They are registered under the keys "Stats" and "Effector".
            context.Add(Stats, nameof(Stats));
            context.Add(Effector, nameof(Effector));
        }

        protected override bool OnQuery(OnQueryContext context)
        {
            // Only keys in this setting's CategoryKey are answered here; unknown keys and other
            // categories go to the base. For example, a Negative status asked "IsPositive" adds
            // false.
            if (context.IsCategory(CategoryKey))
            {
                switch (context.LocalKey)
                {
                    case "StatusType":
                        return context.TryAdd_Base((Enum)StatusType);
                    case "IsPositive":
                        // Other matches none of the three, so all three flags are false for it.
                        return context.TryAdd_Base(StatusType == StatusTypes.Positive);
                    case "IsNegative":
                        return context.TryAdd_Base(StatusType == StatusTypes.Negative);
                    case "IsNeutral":
                        return context.TryAdd_Base(StatusType == StatusTypes.Neutral);
                }
            }

            return base.OnQuery(context);
        }


        /// <summary>
        /// Example with 2.3: NotRounding gives 2.3, Floor gives 2, Ceil gives 3. An enum value
        /// outside the four cases throws.
        /// </summary>
        public double RoundLayer(double rawLayer)
        {
            return LayerRoundingType switch
            {
                RoundingType.NotRounding => rawLayer,
                RoundingType.Round => (double)NumberEX.Round(rawLayer, RoundTypes.Round),
                RoundingType.Floor => (double)NumberEX.Round(rawLayer, RoundTypes.Floor),
                RoundingType.Ceil => (double)NumberEX.Round(rawLayer, RoundTypes.Ceil),
                _ => throw new ArgumentOutOfRangeException(),
            };
        }


        /// <summary>
        /// The InspectorName labels are the inspector's display text. Unity stores enum fields as
        /// integers, so reordering these members changes the meaning of existing assets.
        /// </summary>
        public enum StatusMergeTypes
        {
            [InspectorName("总是覆写")] AlwaysOverride,
            [InspectorName("总是抛弃")] AlwaysDiscard,
            [InspectorName("总是独立")] AlwaysDistinct,
            [InspectorName("高级融合")] AdvanceMerge,
        }

        public enum DifferentSourceMergeTypes
        {
            [InspectorName("抛弃")] Discard,
            [InspectorName("覆写")] Override,
            [InspectorName("独立")] Distinct,
            [InspectorName("融合")] Merge,
        }

        public enum SourceIdMergeTypes
        {
            [InspectorName("抛弃")] Discard,
            [InspectorName("覆写")] Override,
        }

        public enum ValueMergeTypes
        {
            [InspectorName("抛弃")] Discard,
            [InspectorName("覆写")] Override,
            [InspectorName("累加")] Add,
            [InspectorName("取大")] TakeMax,
            [InspectorName("取小")] TakeMin,
        }

        public enum StatusTypes
        {
            [InspectorName("中性")] Neutral,
            [InspectorName("正面")] Positive,
            [InspectorName("负面")] Negative,
            [InspectorName("其它")] Other,
        }
    }


    public abstract class BaseStatusSettingObject<TSetting> : BaseStatusSettingObject where TSetting : BaseStatusSetting, new()
    {
        /// <summary>
        /// Tells the base which runtime setting class to use; new() requires TSetting to have a
        /// parameterless constructor.
        /// </summary>
        public override Type SettingType => typeof(TSetting);

        public new TSetting GetSetting(bool forceInit = false)
        {
            return (TSetting)base.GetSetting(forceInit);
        }
    }

    public abstract class BaseStatusSetting<TSettingObject> : BaseStatusSetting where TSettingObject : BaseStatusSettingObject
    {
        /// <summary>
        /// A typed view of the asset; the cast throws when the bound asset is a different type.
        /// </summary>
        protected new TSettingObject SettingObject => (TSettingObject)base.SettingObject;
    }
}

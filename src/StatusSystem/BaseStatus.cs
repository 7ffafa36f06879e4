/*
 * Represents one status effect that has a source id, a remaining lifetime, a layer count and four
 * general-purpose numbers, all kept in a resettable Data block. Each status is linked to the
 * C_BaseStatusGroup passed to Init. The setting component must exist before Init runs, because
 * Init and TryMerge read merge and rounding rules from the setting. Lifetime and layer changes go
 * through CheckAlive, which raises events and clears Alive when either value reaches zero or
 * below. Other logic reaches the status through string keys: OnQuery answers properties, OnAction
 * runs actions, and LocalEvent raises events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Utility.DataStruct;
using Utility.DataSystem;
using Utility.GameSystem.LogicFramework;
using Utility.GameSystem.LogicFramework.Definition;
using Utility.GeneralObject;

namespace Utility.GameSystem.StatusSystem
{
    public abstract class BaseStatus : LogicGeneralObject<BaseStatus>
    {
        /// <summary>
        /// Created in BeforeInitInternalComponents through the overridable CreateSettingRef, so it
        /// is not null by the time Init or TryMerge casts its Setting.
        /// </summary>
        [Component]
        public C_LogicSettingLogic SettingLogic { get; private set; }

        /// <summary>
        /// Set by Init and cleared by OnReset, so it can be null; OnQuery and the RemoveSelf action
        /// use null-conditional access for that reason.
        /// </summary>
        public C_BaseStatusGroup StatusGroup { get; protected set; }

        /// <summary>
        /// Overrides must return a C_LogicSettingLogic&lt;TStatusSetting&gt; when used with the
        /// generic subclass, because that subclass casts the result back and the cast would throw
        /// otherwise.
        /// </summary>
        protected virtual C_LogicSettingLogic CreateSettingRef()
        {
            return new C_LogicSettingLogic();
        }

        protected override void BeforeInitInternalComponents()
        {
            base.BeforeInitInternalComponents();
            // Assigned before the component initialization that follows, so Init can already read
            // the setting.
            SettingLogic = CreateSettingRef();
        }

        /// <summary>
        /// The setting must already be a BaseStatusSetting, because the layer is rounded through
        /// it. Init does not call CheckAlive, so a status started with zero lifetime or layer stays
        /// Alive until the next lifetime or layer call.
        /// </summary>
        public virtual void Init(C_BaseStatusGroup group,
            Guid sourceId, double lifetime, double layer,
            double value_0, double value_1, double value_2, double value_3)
        {
            this.StatusGroup = group;

            this.Data.Alive = true;
            this.Data.SourceId.Value = sourceId;
            this.Data.LifeTime = lifetime;
            this.Data.Layer = ((BaseStatusSetting) SettingLogic.Setting).RoundLayer(layer);
            this.Data.Value_0 = value_0;
            this.Data.Value_1 = value_1;
            this.Data.Value_2 = value_2;
            this.Data.Value_3 = value_3;
        }

        /// <summary>
        /// Folds an incoming status of the same setting into this one, following the setting's
        /// merge rules. When addDistinct comes back true, this status is left unchanged. No branch
        /// calls CheckAlive, so Alive is not re-evaluated after a merge. A merge type not listed in
        /// the switch leaves everything unchanged.
        /// </summary>
        public void TryMerge(BaseStatus status, out bool addDistinct)
        {
            addDistinct = false;
            // Throws unless both statuses share the same setting, since the merge rules are read
            // only from this one's setting.
            if (this.SettingLogic.Setting != status.SettingLogic.Setting)
                throw new Exception("Cannot merge to different type status");

            var setting = (BaseStatusSetting) this.SettingLogic.Setting;
            switch (setting.StatusMergeType)
            {
                case BaseStatusSetting.StatusMergeTypes.AlwaysDistinct:
                    addDistinct = true;
                    break;
                case BaseStatusSetting.StatusMergeTypes.AlwaysDiscard:
                    break;
                case BaseStatusSetting.StatusMergeTypes.AlwaysOverride:
                    this.Data.Copy(status.Data);
                    break;
                case BaseStatusSetting.StatusMergeTypes.AdvanceMerge:
                    // Same source: per-field merge. A different source falls through to
                    // DifferentSourceMergeType.
                    if (this.Data.SourceId.Value == status.Data.SourceId.Value)
                    {
                        this.Data.Merge(setting, status.Data);
                    }
                    else
                    {
                        //不同来源
                        switch (setting.DifferentSourceMergeType)
                        {
                            case BaseStatusSetting.DifferentSourceMergeTypes.Discard:
                                break;
                            case BaseStatusSetting.DifferentSourceMergeTypes.Distinct:
                                addDistinct = true;
                                break;
                            case BaseStatusSetting.DifferentSourceMergeTypes.Override:
                                this.Data.Copy(status.Data);
                                break;
                            case BaseStatusSetting.DifferentSourceMergeTypes.Merge:
                                this.Data.Merge(setting, status.Data);
                                break;
                        }
                    }

                    break;
            }
        }


        /// <summary>
        /// Acts only while Alive, so each death event fires at most once. If both values are at or
        /// below zero, for example LifeTime 0 and Layer 0, OnLifeTimeUp and then OnLayerZero both
        /// fire, because Alive is not checked again between them.
        /// </summary>
        public virtual void CheckAlive()
        {
            if (Alive)
            {
                if (Data.LifeTime <= 0)
                    OnLifeTimeUp();
                if (Data.Layer <= 0)
                    OnLayerZero();
            }
        }

        #region 生命变化

        protected void OnLifeTimeUp()
        {
            // Raised before Alive is cleared, so handlers still see the status as alive.
            LocalEvent(Events_Status.OnLifeTimeUp).Execute();
            Data.Alive = false;
        }

        public void SetLifeTime(double lifeTime)
        {
            this.Data.LifeTime = lifeTime;
            CheckAlive();
        }

        /// <summary>
        /// A negative amount shortens the lifetime. For example, 2 plus -3 gives -1, which ends the
        /// status through CheckAlive.
        /// </summary>
        public void AddLifeTime(double lifeTime)
        {
            this.Data.LifeTime += lifeTime;
            CheckAlive();
        }

        /// <summary>
        /// OnLifeUpdate fires on every call, even when the status is already dead. For example,
        /// LifeTime 0.5 with dt 1 gives -0.5, then OnLifeUpdate, then OnLifeTimeUp.
        /// </summary>
        public void UpdateLifeTime(double dt)
        {
            this.Data.LifeTime -= dt;

            LocalEvent(Events_Status.OnLifeUpdate).Execute();
            CheckAlive();
        }

        #endregion

        #region 层数变化

        protected void OnLayerZero()
        {
            LocalEvent(Events_Status.OnLayerZero).Execute();
            Data.Alive = false;
        }

        public void SetLayer(double layer)
        {
            // The event carries the change, not the new value: going from 3 to 1 sends -2. Unlike
            // Init, the value is not rounded here.
            double delta = layer - Data.Layer;
            Data.Layer = layer;
            LocalEvent(Events_Status.OnLayerChanged).SetParams(delta).Execute();
            CheckAlive();
        }

        public void AddLayer(double layer)
        {
            Data.Layer += layer;
            // The amount added is itself the delta sent with the event.
            LocalEvent(Events_Status.OnLayerChanged).SetParams(layer).Execute();
            CheckAlive();
        }

        #endregion

        protected override void OnReset()
        {
            base.OnReset();
            // Drops the group link so a pooled instance keeps no reference to its former group.
            StatusGroup = null;
        }

        #region 子模块

        [Component] public Status_Callbacks Callbacks { get; } = new Status_Callbacks();

        /// <summary>
        /// Raises the add, merge and remove lifecycle events as local events of this component.
        /// </summary>
        public class Status_Callbacks : LogicBaseComponent
        {
            public void OnAdd(C_BaseStatusGroup group)
            {
                this.LocalEvent(Events_Status.OnAdd).Execute();
            }
            public void OnMerge()
            {
                this.LocalEvent(Events_Status.OnMerge).Execute();
            }
            /// <summary>
            /// The group link is cleared only when the group despawns the status, so handlers can
            /// still query OwnerId.
            /// </summary>
            public void OnRemove()
            {
                this.LocalEvent(Events_Status.OnRemove).Execute();
            }
        }

        /// <summary>
        /// Marked [Reset] so that resetting the status also resets this whole block.
        /// </summary>
        [Reset] public Status_Data Data { get; set; } = new Status_Data();

        public class Status_Data : IReset
        {
            /// <summary>
            /// Defaults to true, so a freshly reset block counts as alive before Init.
            /// </summary>
            [Reset] public bool Alive { get; set; } = true;
            /// <summary>
            /// Wrapped in a DataCapsule so that the SourceId property can expose it as a DataPort.
            /// </summary>
            [Reset] public DataCapsule<Guid> SourceId { get; } = new DataCapsule<Guid>(nameof(SourceId), default);
            [Reset] public double LifeTime { get; set; }
            [Reset] public double Layer { get; set; }
            [Reset] public double Value_0 { get; set; }
            [Reset] public double Value_1 { get; set; }
            [Reset] public double Value_2 { get; set; }
            [Reset] public double Value_3 { get; set; }

            /// <summary>
            /// Copies every field except Alive, so overriding through TryMerge never revives a dead
            /// status or kills a live one.
            /// </summary>
            public virtual void Copy(Status_Data source)
            {
                SourceId.Value = source.SourceId;
                LifeTime = source.LifeTime;
                Layer = source.Layer;
                Value_0 = source.Value_0;
                Value_1 = source.Value_1;
                Value_2 = source.Value_2;
                Value_3 = source.Value_3;
            }

            /// <summary>
            /// Each field is combined according to its own merge type. For example, Layer with Add
            /// gives 2 + 3 = 5, LifeTime with TakeMax gives max(4, 6) = 6, and Discard keeps the
            /// current value. A mode outside the five cases throws ArgumentOutOfRangeException.
            /// </summary>
            public virtual void Merge(BaseStatusSetting setting, Status_Data source)
            {
                double MergeValue(double val, double other, BaseStatusSetting.ValueMergeTypes mergeType)
                {
                    switch (mergeType)
                    {
                        case BaseStatusSetting.ValueMergeTypes.Discard:
                            return val;
                        case BaseStatusSetting.ValueMergeTypes.Override:
                            return other;
                        case BaseStatusSetting.ValueMergeTypes.Add:
                            return val + other;
                        case BaseStatusSetting.ValueMergeTypes.TakeMax:
                            return Math.Max(val, other);
                        case BaseStatusSetting.ValueMergeTypes.TakeMin:
                            return Math.Min(val, other);
                        default:
                            throw new ArgumentOutOfRangeException(nameof(mergeType), mergeType, null);
                    }
                }

                // The source id changes only under Override; in all other cases the existing
                // source is kept.
                if (setting.SourceIdMergeType == BaseStatusSetting.SourceIdMergeTypes.Override)
                {
                    SourceId.Value = source.SourceId;
                }

                LifeTime = MergeValue(LifeTime, source.LifeTime, setting.LifeTimeMergeType);
                Layer = MergeValue(Layer, source.Layer, setting.LayerMergeType);
                Value_0 = MergeValue(Value_0, source.Value_0, setting.ValueMergeType_0);
                Value_1 = MergeValue(Value_1, source.Value_1, setting.ValueMergeType_1);
                Value_2 = MergeValue(Value_2, source.Value_2, setting.ValueMergeType_2);
                Value_3 = MergeValue(Value_3, source.Value_3, setting.ValueMergeType_3);
            }

            public void Reset()
            {
                ResetUtility.Reset(this);
            }

            /// <summary>
            /// Needs a non-empty source id and a lifetime of at least zero, so LifeTime 0 still
            /// counts as valid.
            /// </summary>
            public bool IsValid()
            {
                return SourceId.Value != Guid.Empty && LifeTime >= 0;
            }
        }

        #endregion

        #region 属性

        /// <summary>
        /// Read-only views of Data for callers outside the logic framework.
        /// </summary>
        public bool Alive => Data.Alive;

        public DataPort<Guid> SourceId => Data.SourceId.Port;

        public double LifeTime => Data.LifeTime;
        public double Layer => Data.Layer;
        public double Value_0 => Data.Value_0;
        public double Value_1 => Data.Value_1;
        public double Value_2 => Data.Value_2;
        public double Value_3 => Data.Value_3;

        /// <summary>
        /// Answers only local keys it recognizes. Every other key, including StatusType and the
        /// polarity flags declared below, is passed to base.OnQuery.
        /// </summary>
        protected override bool OnQuery(LogicFramework.OnQueryContext context)
        {
            if (context.IsLocal)
            {
                switch (context.LocalKey)
                {
                    // With no group, or a group without an Obj, this yields the default Guid
                    // instead of throwing.
                    case Properties_Status.OwnerId: return context.TryAdd_Base((this.StatusGroup?.Obj?.Id).GetValueOrDefault());
                    case Properties_Status.Alive: return context.TryAdd_Base(this.Data.Alive);
                    case Properties_Status.SourceId: return context.TryAdd_Base(this.Data.SourceId.Value);
                    case Properties_Status.LifeTime: return context.TryAdd_Base(this.Data.LifeTime);
                    case Properties_Status.Layer: return context.TryAdd_Base(this.Data.Layer);
                    case Properties_Status.Value_0: return context.TryAdd_Base(this.Data.Value_0);
                    case Properties_Status.Value_1: return context.TryAdd_Base(this.Data.Value_1);
                    case Properties_Status.Value_2: return context.TryAdd_Base(this.Data.Value_2);
                    case Properties_Status.Value_3: return context.TryAdd_Base(this.Data.Value_3);
                }
            }

            return base.OnQuery(context);
        }

        [PropertyEnum]
        public static class Properties_Status
        {
            [IsLocal(true), Guid("拥有者Id")]
            public const string OwnerId = nameof(OwnerId);

            [IsLocal(true), Enum("状态种类", typeof(BaseStatusSetting.StatusTypes), null)]
            public const string StatusType = nameof(StatusType);

            [IsLocal(true), Bool("是正面", false)] public const string IsPositive = nameof(IsPositive);
            [IsLocal(true), Bool("是负面", false)] public const string IsNegative = nameof(IsNegative);
            [IsLocal(true), Bool("是中性", false)] public const string IsNeutral = nameof(IsNeutral);

            [IsLocal(true), Bool("存活", false)] public const string Alive = nameof(Alive);
            [IsLocal(true), Guid("来源Id")] public const string SourceId = nameof(SourceId);
            [IsLocal(true), Number("生命时长", true, true)] public const string LifeTime = nameof(LifeTime);
            [IsLocal(true), Number("层数", true, true)] public const string Layer = nameof(Layer);
            [IsLocal(true), Number("数值0", true, true)] public const string Value_0 = nameof(Value_0);
            [IsLocal(true), Number("数值1", true, true)] public const string Value_1 = nameof(Value_1);
            [IsLocal(true), Number("数值2", true, true)] public const string Value_2 = nameof(Value_2);
            [IsLocal(true), Number("数值3", true, true)] public const string Value_3 = nameof(Value_3);
        }

        #endregion

        #region 方法

        /// <summary>
        /// Every action reads only its first parameter. Value actions write Data directly, without
        /// raising events or calling CheckAlive. Lifetime and layer actions go through the methods
        /// that do both.
        /// </summary>
        protected override bool OnAction(LogicFramework.OnActionContext context)
        {
            if (context.IsLocal)
            {
                var pair = context.Parameters;
                switch (context.LocalKey)
                {
                    case Actions_Status.SetLifeTime:
                        SetLifeTime(pair[0].AsDouble());
                        return true;
                    case Actions_Status.AddLifeTime:
                        AddLifeTime(pair[0].AsDouble());
                        return true;
                    case Actions_Status.SetLayer:
                        SetLayer(pair[0].AsDouble());
                        return true;
                    case Actions_Status.AddLayer:
                        AddLayer(pair[0].AsDouble());
                        return true;
                    case Actions_Status.SetValue_0:
                        Data.Value_0 = pair[0].AsDouble();
                        return true;
                    case Actions_Status.AddValue_0:
                        Data.Value_0 += pair[0].AsDouble();
                        return true;
                    case Actions_Status.SetValue_1:
                        Data.Value_1 = pair[0].AsDouble();
                        return true;
                    case Actions_Status.AddValue_1:
                        Data.Value_1 += pair[0].AsDouble();
                        return true;
                    case Actions_Status.SetValue_2:
                        Data.Value_2 = pair[0].AsDouble();
                        return true;
                    case Actions_Status.AddValue_2:
                        Data.Value_2 += pair[0].AsDouble();
                        return true;
                    case Actions_Status.SetValue_3:
                        Data.Value_3 = pair[0].AsDouble();
                        return true;
                    case Actions_Status.AddValue_3:
                        Data.Value_3 += pair[0].AsDouble();
                        return true;
                    case Actions_Status.RemoveSelf:
                        // Does nothing when there is no group, but still reports the action as
                        // handled.
                        StatusGroup?.RemoveById(this.Id);
                        return true;
                }
            }

            return base.OnAction(context);
        }

        [ActionEnum]
        public static class Actions_Status
        {
            [Action("设置生命时长"), Param_Number(0, "数值")]
            public const string SetLifeTime = nameof(SetLifeTime);

            [Action("增加生命时长"), Param_Number(0, "数值")]
            public const string AddLifeTime = nameof(AddLifeTime);

            [Action("设置层数"), Param_Number(0, "数值")] public const string SetLayer = nameof(SetLayer);
            [Action("增加层数"), Param_Number(0, "数值")] public const string AddLayer = nameof(AddLayer);
            [Action("设置数值0"), Param_Number(0, "数值")] public const string SetValue_0 = nameof(SetValue_0);
            [Action("增加数值0"), Param_Number(0, "数值")] public const string AddValue_0 = nameof(AddValue_0);
            [Action("设置数值1"), Param_Number(0, "数值")] public const string SetValue_1 = nameof(SetValue_1);
            [Action("增加数值1"), Param_Number(0, "数值")] public const string AddValue_1 = nameof(AddValue_1);
            [Action("设置数值2"), Param_Number(0, "数值")] public const string SetValue_2 = nameof(SetValue_2);
            [Action("增加数值2"), Param_Number(0, "数值")] public const string AddValue_2 = nameof(AddValue_2);
            [Action("设置数值3"), Param_Number(0, "数值")] public const string SetValue_3 = nameof(SetValue_3);
            [Action("增加数值3"), Param_Number(0, "数值")] public const string AddValue_3 = nameof(AddValue_3);
            [Action("移除自身")] public const string RemoveSelf = nameof(RemoveSelf);
        }

        [EventEnum]
        public static class Events_Status
        {
            [Event("添加时")] public const string OnAdd = nameof(OnAdd);
            [Event("融合时")] public const string OnMerge = nameof(OnMerge);
            [Event("移除时")] public const string OnRemove = nameof(OnRemove);

            [Event("生命耗尽时")] public const string OnLifeTimeUp = nameof(OnLifeTimeUp);
            [Event("生命更新时")] public const string OnLifeUpdate = nameof(OnLifeUpdate);

            [Event("层数为零时")] public const string OnLayerZero = nameof(OnLayerZero);
            [Event("层数变化时"), Param_Number(0, "变化量")] public const string OnLayerChanged = nameof(OnLayerChanged);
        }

        #endregion
    }

    /// <summary>
    /// Gives subclasses a typed view of their setting while the base class keeps working with the
    /// untyped one.
    /// </summary>
    public abstract class BaseStatus<TStatusSetting> : BaseStatus where TStatusSetting : BaseStatusSetting
    {
        /// <summary>
        /// Hides the base property with a cast. It throws if CreateSettingRef was overridden to
        /// return a different setting type.
        /// </summary>
        public new C_LogicSettingLogic<TStatusSetting> SettingLogic =>
            (C_LogicSettingLogic<TStatusSetting>) base.SettingLogic;

        public TStatusSetting Setting => SettingLogic.Setting;

        protected override C_LogicSettingLogic CreateSettingRef()
        {
            return new C_LogicSettingLogic<TStatusSetting>();
        }
    }
}

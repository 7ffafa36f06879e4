using Utility.GameSystem.LogicFramework;
using Utility.GameSystem.LogicFramework.Definition;
using Utility.GameSystem.LogicFramework.Effector;
using Utility.GeneralObject;
using Utility.SettingSystem;
using Utility.TaskSystem;

namespace Host
{
    /// <summary>
    /// The game's unit: its life is summed from what answers the query, a hit on it queues a heal,
    /// and a heal takes a moment.
    /// </summary>
    [LogicDefinition("Unit", "单位")]
    public class Unit : LogicGeneralObject<Unit>
    {
        [Component] public C_LogicSettingLogic<BuffSetting> Buff { get; } = new C_LogicSettingLogic<BuffSetting>();

        [PropertyEnum]
        public static class P
        {
            [NumberComplex("生命", true, 100)] public const string Hp = "Hp";
        }

        [RelationEnum]
        public static class R
        {
            [Contains("所有者", "物品", "Item", true)] public const string Items = "Items";
        }

        [EventEnum]
        public static class E
        {
            [Event("受击"), Param_Number(0, "伤害")] public const string OnHit = "OnHit";
        }

        [ActionEnum]
        public static class A
        {
            [Action("治疗"), Param_Number(0, "量")] public const string Heal = "Heal";
        }

        private double m_damage;

        protected override bool OnQuery(OnQueryContext context)
        {
            if (context.Key == "Unit::Hp") return context.TryAdd_Added(-m_damage);
            return base.OnQuery(context);
        }

        protected override bool OnEvent(OnEventContext context)
        {
            if (context.LocalKey != E.OnHit) return false;
            m_damage += context.Parameters[0].AsDouble();
            context.AddAction(LocalAction(A.Heal).SetParams(context.Parameters[0].AsDouble() / 2));
            return true;
        }

        protected override bool OnAction(OnActionContext context)
        {
            if (context.LocalKey != A.Heal) return false;
            m_damage -= context.Parameters[0].AsDouble();
            context.AddTask(Tasks.WaitTime(0.5f));
            return true;
        }
    }

    /// <summary>
    /// An item adds to its owner's life.
    /// </summary>
    [LogicDefinition("Item", "物品")]
    public class Item : LogicGeneralObject<Item>
    {
        protected override bool OnQuery(OnQueryContext context)
        {
            if (context.Key == "Unit::Hp") return context.TryAdd_Base(20);
            return base.OnQuery(context);
        }
    }

    /// <summary>
    /// A buff asset: the effector trees that a unit holding it runs.
    /// </summary>
    public class BuffObject : SettingScriptableObject<BuffSetting>
    {
        public LogicEffectorSettingObject effector = new LogicEffectorSettingObject();
    }

    /// <summary>
    /// The buff at run time: it shows its effector to the logic as a component.
    /// </summary>
    public class BuffSetting : LogicSetting<BuffObject>
    {
        protected override void OnCollectComponents(OnCollectComponentContext context)
        {
            context.Add(SettingObject.effector.GetSetting(), "Effector");
        }
    }
}

/*
 * Defines a small game schema of teams, units and items through attributes, starts the logic
 * framework once from a setting asset, and tests it end to end. The tests cover schema loading,
 * relations and references, queries that fold contributions from a unit and the item linked to it,
 * events that queue actions and tasks, despawn warnings, the debug log, and the Data combiners.
 * Units join a team by Members and items join units by Items, so a query or event on a unit also
 * reaches its item. The class fixture runs Init before these tests.
 */
using System;
using System.IO;
using System.Linq;
using Utility.GeneralObject;
using Utility;
using Utility.DataStruct;
using Utility.GameSystem.LogicFramework;
using Utility.GameSystem.LogicFramework.Definition;
using Utility.GameSystem.LogicFramework.Internal;
using Utility.PoolSystem;
using Utility.TaskSystem;
using Xunit;

namespace GameSystem.Tests
{
    /// <summary>
    /// The Side property defaults to Blue, and the Data test checks that an enum value prints by
    /// its name.
    /// </summary>
    public enum TSide { Red, Blue }

    /// <summary>
    /// Flags values, so the Or combiner can merge A and B into one value.
    /// </summary>
    [Flags]
    public enum TMark { None = 0, A = 1, B = 2 }

    // The categories a game would define: a team of units, each carrying items.
    [LogicDefinition("TTeam", "队伍")]
    public class TTeam : LogicGeneralObject<TTeam>
    {
        [Component] public C_BaseEntityRefs Refs { get; } = new C_BaseEntityRefs();

        /// <summary>
        /// Members links a team to its units; the schema test reads the shortcut
        /// TTeam::Members.Items, which chains it with TUnit::Items.
        /// </summary>
        [RelationEnum]
        public static class R
        {
            [Standard("队伍", "成员", "TUnit", true)] public const string Members = "Members";
        }
    }

    /// <summary>
    /// The custom definer adds a Custom event to this category once its enums are loaded; the
    /// schema and debug-log tests use it.
    /// </summary>
    [LogicDefinition("TUnit", "单位"), CustomDefiner(typeof(TUnitDefiner))]
    public class TUnit : LogicGeneralObject<TUnit>
    {
        [Component] public C_BaseEntityRefs Refs { get; } = new C_BaseEntityRefs();
        /// <summary>
        /// Sum of the Heal amounts this unit has run.
        /// </summary>
        public double Healed;

        [PropertyEnum]
        public static class P
        {
            /// <summary>
            /// The schema test expects Hp to be built as the Number_Complex model and Speed as
            /// Number_Standard.
            /// </summary>
            [NumberComplex("生命", true, 100, false, true), CanDisable(true)] public const string Hp = "Hp";
            /// <summary>
            /// Atk takes one number parameter, which OnQuery below multiplies by 10 for its base.
            /// </summary>
            [Number("攻击"), Param_Number(0, "倍数")] public const string Atk = "Atk";
            [NumberStandard("速度", true, 5)] public const string Speed = "Speed";
            [Enum("阵营", typeof(TSide), TSide.Blue)] public const string Side = "Side";
            [Bool("存活", true)] public const string Alive = "Alive";
            /// <summary>
            /// Min and Max together keep Armor's result within 0 to 10.
            /// </summary>
            [Number("护甲"), Min(0), Max(10)] public const string Armor = "Armor";
        }

        [RelationEnum]
        public static class R
        {
            [Contains("所有者", "物品", "TItem", true)] public const string Items = "Items";
        }

        [EventEnum]
        public static class E
        {
            [Event("受击"), Param_Number(0, "伤害")] public const string OnHit = "OnHit";
            /// <summary>
            /// GenerateVariant adds the keys OnTurn#A and OnTurn#B.
            /// </summary>
            [Event("回合"), GenerateVariant(true, "A", "B")] public const string OnTurn = "OnTurn";
        }

        [ActionEnum]
        public static class A
        {
            [Action("治疗"), Param_Number(0, "量")] public const string Heal = "Heal";
        }

        /// <summary>
        /// Keys arrive as Category::Name. Hp gets 20 on its base, and Atk gets ten times its first
        /// parameter, so Atk with parameter 3 gives 30. Any other key goes to the base class.
        /// </summary>
        protected override bool OnQuery(OnQueryContext context)
        {
            if (context.Key == "TUnit::Hp") return context.TryAdd_Base(20);
            if (context.Key == "TUnit::Atk") return context.TryAdd_Base(10 * context.Parameters[0].AsDouble());
            return base.OnQuery(context);
        }

        /// <summary>
        /// Only Heal is handled: the amount is added to Healed and a one-second wait task is
        /// attached to the action. Returning false leaves any other action unhandled.
        /// </summary>
        protected override bool OnAction(OnActionContext context)
        {
            if (context.Key != "TUnit::Heal") return false;
            Healed += context.Parameters[0].AsDouble();
            context.AddTask(Tasks.WaitTime(1));
            return true;
        }
    }

    /// <summary>
    /// Added to a unit at run time, it adds 1 to Atk's base, taking the Atk query with parameter 3
    /// from 30 to 31.
    /// </summary>
    public class TAtkBonus : LogicGeneralObject.LogicBaseComponent
    {
        protected override bool OnQuery(OnQueryContext context) => context.Key == "TUnit::Atk" && context.TryAdd_Base(1);
    }

    /// <summary>
    /// Adds an event named Custom when the unit category's enums load, so TUnit::Custom exists with
    /// no EventEnum entry.
    /// </summary>
    public class TUnitDefiner : BaseCustomDefiner
    {
        public override void OnEnumsLoaded(LogicCategorySettingObject category) => category.AddEvent("Custom");
    }

    [LogicDefinition("TItem", "物品")]
    public class TItem : LogicGeneralObject<TItem>
    {
        [Component] public C_BaseEntityRefs Refs { get; } = new C_BaseEntityRefs();
        /// <summary>
        /// Sum of the damage from the OnHit events this item received.
        /// </summary>
        public double Hits;
        /// <summary>
        /// The component the last event was handled on; the event test expects the item itself.
        /// </summary>
        public ILogicComponent EventComponent;

        /// <summary>
        /// For any key other than TUnit::Hp, the base class answers. For Hp, the item adds a
        /// multiplier, an added amount and a cap of 150, and the part cut off by the cap is what
        /// the Overflow query reports.
        /// </summary>
        protected override bool OnQuery(OnQueryContext context)
        {
            if (context.Key != "TUnit::Hp") return base.OnQuery(context);
            context.TryAdd_Multiplier(1.5);
            context.TryAdd_Added(10);
            return context.TryAdd_Max(150);
        }

        // A hit on the owner is counted here, and the owner is healed for it once the event has
        // spread.
        protected override bool OnEvent(OnEventContext context)
        {
            if (context.Key != "TUnit::OnHit") return false;
            Hits += context.Parameters[0].AsDouble();
            EventComponent = context.CurrentComponent;
            // InvokerEntity is the unit that raised the event, so the queued heal of 5 lands on
            // that unit.
            context.AddAction(context.InvokerEntity.Action("TUnit::Heal").SetParams(5));
            return true;
        }
    }

    /// <summary>
    /// Starts the program once, as a game does: a LogicCenterSettingObject asset, then Init.
    /// </summary>
    public class LogicCoreFixture
    {
        /// <summary>
        /// Init reads the setting asset that the new folder holds; the assertion fails the fixture
        /// if no setting was loaded.
        /// </summary>
        public LogicCoreFixture()
        {
            TestAssets.NewLogicFolder();
            UtilityInitializer.Init();
            Assert.NotNull(LogicCenter.Setting);
        }
    }

    [Collection("Global")]
    public class LogicCoreTests : IClassFixture<LogicCoreFixture>
    {
        /// <summary>
        /// Spawns one of each from the pools and links team to unit by Members and unit to item by
        /// Items, the chain most tests query through.
        /// </summary>
        private static (TTeam team, TUnit unit, TItem item) SpawnConnected()
        {
            var team = SimplePools.Spawn<TTeam>();
            var unit = SimplePools.Spawn<TUnit>();
            var item = SimplePools.Spawn<TItem>();
            LogicUtility.Connect(team.Id, unit.Id, "Members");
            LogicUtility.Connect(unit.Id, item.Id, "Items");
            return (team, unit, item);
        }

        // Runs the code and returns what it printed.
        private static string Printed(Action run)
        {
            // The old writer is restored in finally, so an action that throws cannot leave the
            // console redirected.
            var console = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try
            {
                run();
            }
            finally
            {
                Console.SetOut(console);
            }
            return output.ToString();
        }

        [Fact]
        public void Init_LoadsSchemaFromDefinitions()
        {
            Assert.Equal("TUnit", LogicSettingCenter.GetCategoryKey(typeof(TUnit)));
            Assert.Equal("Number_Complex", LogicSettingCenter.GetProperty("TUnit::Hp").ModelName);
            Assert.Equal("Number_Standard", LogicSettingCenter.GetProperty("TUnit", "Speed").ModelName);
            Assert.Equal(Data.Types.Enum, LogicSettingCenter.GetPropertyComponent("TUnit::Side", "Result").DataType);
            Assert.Equal(Data.Types.Bool, LogicSettingCenter.GetPropertyComponent("TUnit::Alive", "Base").DataType);
            // The show name joins the category's display name and the property's display name with
            // a slash.
            Assert.Equal("单位/生命", LogicSettingCenter.GetProperty("TUnit::Hp").ShowName);
            // Min and Max on one field keep both limits.
            var armor = LogicSettingCenter.GetPropertyComponent("TUnit::Armor", "Result");
            Assert.Equal(0, armor.ProcessNumber(-5).AsDouble());
            Assert.Equal(10, armor.ProcessNumber(15).AsDouble());

            // Each relation has a backward twin keyed on the target category with a ! before the
            // forward key, and the two point at each other.
            var items = LogicSettingCenter.GetRelation("TUnit::Items");
            Assert.Equal("TItem::!TUnit::Items", items.Backward.Key);
            Assert.Same(items, items.Backward.Backward);
            Assert.Equal("TUnit", items.Backward.TargetCategory.Key);
            // A dotted key names a shortcut through two relations, and its ShortcutPath lists them
            // in order.
            var shortcut = LogicSettingCenter.GetRelation("TTeam::Members.Items");
            Assert.True(shortcut.IsShortcut && shortcut.IsGroup);
            Assert.Equal(new[] { "TTeam::Members", "TUnit::Items" }, shortcut.ShortcutPath.Select(r => r.Key));

            Assert.Equal(1, LogicSettingCenter.GetAction("TUnit::Heal").ParamCount);
            Assert.True(LogicSettingCenter.GetAction("TUnit::Heal").IsLocal);
            // Generated variants are keyed with #, and their show name carries the variant in
            // brackets.
            Assert.Equal("单位/回合(A)", LogicSettingCenter.GetEvent("TUnit::OnTurn#A").ShowName);
            Assert.NotNull(LogicSettingCenter.GetEvent("TUnit::OnTurn#B"));
            Assert.NotNull(LogicSettingCenter.GetEvent("TUnit::Custom"));
        }

        [Fact]
        public void Entities_RegisterConnectAndFollowRefs()
        {
            var (team, unit, item) = SpawnConnected();
            // A backward ref on the item finds its owner unit; group refs list what a key reaches,
            // including the shortcut through the team.
            var owner = item.Refs.AddNewBackwardRef<TUnit>("Items");
            var itemsRef = unit.Refs.AddNewGroupRef<TItem>("Items");
            var teamItems = team.Refs.AddNewGroupRef<TItem>("Members.Items");
            Assert.Same(unit, LogicCenter.GetEntity(unit.Id));
            Assert.Same(unit, owner.Entity);
            Assert.True(itemsRef.Contains(item.Id));
            Assert.Equal(new[] { item }, teamItems.ToArray());

            // A new link and a removal show at once in every ref, with no refresh call between
            // them.
            var second = SimplePools.Spawn<TItem>();
            LogicUtility.Connect(unit.Id, second.Id, "Items");
            Assert.Equal(2, teamItems.Count());
            LogicUtility.Disconnect(unit.Id, item.Id);
            Assert.Null(owner.Entity);
            Assert.False(itemsRef.Contains(item.Id));
            Assert.Equal(new[] { second }, teamItems.ToArray());

            // Despawning takes the entity out of the centre's lookup.
            SimplePools.Despawn(item);
            Assert.Null(LogicCenter.GetEntity(item.Id));
        }

        [Fact]
        public void Query_FoldsContributionsWithParamsAndFilters()
        {
            var (_, unit, _) = SpawnConnected();
            // Base 100 + 20, times 1.5, plus 10 is 190, held to the item's Max of 150.
            Assert.Equal(150, unit.LocalQuery("Hp").ExecuteAsDouble());
            // Overflow is what the cap cut off: 190 − 150 = 40.
            Assert.Equal(40, unit.Query("TUnit", "Hp", "Overflow").ExecuteAsDouble());
            Assert.True(unit.Query("TUnit", "Hp", "Enabled").Execute().AsBool());
            // The filter sees each contributor as Item2; leaving out the item gives 100 + 20 =
            // 120, with no multiplier or cap.
            Assert.Equal(120, unit.LocalQuery("Hp").AddFilter(t => !(t.Item2 is TItem)).ExecuteAsDouble());
            // The parameter 3 reaches the unit's OnQuery, which makes 10 × 3 = 30.
            Assert.Equal(30, unit.LocalQuery("Atk").SetParams(3).ExecuteAsDouble());
            unit.AddComponent(new TAtkBonus());
            Assert.Equal(31, unit.LocalQuery("Atk").SetParams(3).ExecuteAsDouble());
            // Side comes back as its attribute default, Blue.
            Assert.Equal(TSide.Blue, unit.LocalQuery("Side").ExecuteAsEnum<TSide>());
            Assert.Equal(unit.Id, unit.Query("TUnit::EntityId").Execute().AsGuid());
            // An unknown key fails when the query is built, before Execute is ever called.
            var e = Assert.Throws<Exception>(() => unit.Query("TUnit::Nope"));
            Assert.Equal("Cannot find property: TUnit::Nope", e.Message);
        }

        [Fact]
        public void EventSpreadsAndQueuesAction_ActionReturnsTask()
        {
            var (_, unit, item) = SpawnConnected();
            // Raising OnHit with 7 reaches the item through Items. The item counts the hit and
            // queues a heal of 5, which has run by the time Execute returns.
            var task = unit.LocalEvent("OnHit").SetParams(7).Execute();
            Assert.Equal(7, item.Hits);
            Assert.Same(item, item.EventComponent);
            Assert.Equal(5, unit.Healed);
            Assert.NotNull(task);

            // Run directly, Heal adds 2 to the 5 from the event.
            Assert.NotNull(unit.LocalAction("Heal").SetParams(2).Execute());
            Assert.Equal(7, unit.Healed);
        }

        [Fact]
        public void Despawn_WarnsOfTasksNeverCollected()
        {
            var (_, unit, _) = SpawnConnected();
            // An operation that still holds a task when despawned prints a warning with its key.
            // The event warns too, because it still holds a task after running its queued Heal.
            var log = Printed(() =>
            {
                var action = unit.LocalAction("Heal").ActionOperation;
                action.AddTask(Tasks.WaitTime(1));
                action.Despawn();
                var hit = unit.LocalEvent("OnHit").EventOperation;
                hit.AddAction(unit.LocalAction("Heal").SetParams(1));
                hit.ExecuteActions();
                hit.Despawn();
            });
            Assert.Contains("Action contains unused task: TUnit::Heal", log);
            Assert.Contains("Event contains unused task: TUnit::OnHit", log);
        }

        [Fact]
        public void DebugLog_PrintsQueryOperationTree()
        {
            var (_, unit, _) = SpawnConnected();
            // The log flags live on the shared setting object, so they are switched off in finally
            // for the tests that follow.
            var settingObject = LogicCenter.Setting.SettingObject;
            settingObject.debugLog = settingObject.logQuery = settingObject.logEvent = true;
            string log;
            try
            {
                unit.LocalEvent("Custom").Execute();
                log = Printed(() => unit.LocalQuery("Hp").Execute());
            }
            finally
            {
                settingObject.debugLog = settingObject.logQuery = settingObject.logEvent = false;
            }

            // The log names the query key with its component, the contributors, each value added
            // and the result before and after.
            Assert.Contains("Query: <b>TUnit::Hp@Result</b>", log);
            Assert.Contains("[E]<b>TItem</b>", log);
            Assert.Contains("[C]<b>Entity</b>", log);
            Assert.Contains("Add <b>Max_Base</b>: 150", log);
            Assert.Contains("<b>Result</b>: 150 => 150", log);
            // The event before, which added no task, writes nothing into the query's log.
            Assert.DoesNotContain("Task count", log);
        }

        [Fact]
        public void DataRules_CombinersFoldFromNullAndDataKeepsItsType()
        {
            // Each fold starts from Data.Null, so every combiner here takes Null as its first
            // operand. TakeMin over 5, 2 and Null still gives 2, so Null does not count as
            // smallest.
            Data Fold(string combiner, params Data[] items) => items.Aggregate(Data.Null, (a, b) => DataCombinerCenter.Get(combiner)(a, b));
            Assert.Equal(7, Fold("Add", 3, 4).AsDouble());
            Assert.Equal(6, Fold("Multiply", 2, 3).AsDouble());
            Assert.Equal(2, Fold("TakeMin", 5, 2, Data.Null).AsDouble());
            // The fold's false comes back rather than the true passed to AsBool.
            Assert.False(Fold("And", true, false).AsBool(true));
            Assert.Equal(TMark.A | TMark.B, Fold("Or", TMark.A, TMark.B).AsEnum<TMark>());
            Assert.Equal("Blue", ((Data)TSide.Blue).ToString());
            // A Null limit leaves that side open: 9 is cut to the max of 5, while a Null value
            // stays Null.
            Assert.Equal(5, Data.Clamp(9, Data.Null, 5).AsDouble());
            Assert.True(Data.Clamp(Data.Null, 0, 5).IsNull);
            // ByAbs rounds the half away from zero, so −2.5 becomes −3; the default round type
            // leaves 2.5 as it is.
            Assert.Equal(-3, NumberEX.Round(-2.5, RoundTypes.ByAbs));
            Assert.Equal(2.5, NumberEX.Round(2.5, default));

            var id = Guid.NewGuid();
            // A string holding a Guid reads back as that Guid.
            Assert.Equal(id, ((Data)id.ToString()).AsGuid());
            // Through JSON each Data keeps its kind: the number, the enum by its name, the Guid,
            // and Null as Null.
            var json = Newtonsoft.Json.JsonConvert.SerializeObject(new[] { (Data)1.5, TSide.Blue, id, Data.Null });
            var back = Newtonsoft.Json.JsonConvert.DeserializeObject<Data[]>(json);
            Assert.Equal(new[] { "1.5", "Blue", id.ToString(), "Null" }, back.Select(d => d.ToString()));
        }
    }
}
